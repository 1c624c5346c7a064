/*
 * Holds data for the self-created account letter and serves as the base of the rejection letter
 * model; Email and UserId are marked IgnoreStatement, and User is tagged as user.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
	public class AccountSelfCreatedLetter : StatementModel
	{
		[IgnoreStatement]
		public bool Email { get; set; }

		[IgnoreStatement]
		public int UserId { get; set; }

		[Statement(PropertyName = "user")]
		public UserInfoInternal User { get; set; }

		public string LogoUrl { get; set; }

		public string ProviderTitle { get; set; }
	}
}
