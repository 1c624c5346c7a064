/*
 * Template model that combines an organization, a user exposed as "user" and an OrganizationUser
 * account.
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using Core.Common.HostedSolution;
	using CoreTemplates.Attributes;
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

	public class OrganizationUserSummaryLetter : StatementModel
	{
		public Organization Organization { get; set; }

		[Statement(PropertyName = "user")]
		public UserInfo User { get; set; }

		public OrganizationUser Account { get; set; }
	}
}
