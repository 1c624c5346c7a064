/*
 * Supplies organization, recipient and account to a setup mail, with the latter two exposed as
 * user and account.
 */
using TalleRex.Providers.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
	public class RDSSetupLetter : StatementModel
	{
		public Organization Organization { get; set; }

		[Statement(PropertyName = "user")]
		public UserInfo User { get; set; }

		[Statement(PropertyName = "account")]
		public OrganizationUser Account { get; set; }
	}
}
