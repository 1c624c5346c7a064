/*
 * Supplies the organization, the recipient user exposed as user, and one organization user account
 * to a summary mail.
 */
using TalleRex.Providers.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
	public class OrganizationUserSummaryLetter : StatementModel
	{
		public Organization Organization { get; set; }

		[Statement(PropertyName = "user")]
		public UserInfo User { get; set; }

		public OrganizationUser Account { get; set; }
	}
}
