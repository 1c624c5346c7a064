/*
 * Builds an organization's pending-password-change letter. Each entry maps to one row carrying its
 * four identity fields, with order and count kept and nothing filtered.
 */
namespace TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions
{
	using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
	using TalleRex.CoreEnterpriseServer.Base.Users;
	using System.Collections.Generic;
	using System.Linq;

	public static class PasswordChangesPandingReportLetterExtension
	{
		public static PasswordChangesPandingReportLetter GetModel(UserInfo user, string organizationName, List<PasswordResetStateExtended> list)
		{
			return new PasswordChangesPandingReportLetter()
				{
					User = user,
					OrganizationName = organizationName,
					Items = list.Select(i => new PasswordChangesPandingReportItem()
					{
						AccountName = i.AccountName,
						DisplayName = i.DisplayName,
						PrimaryEmailAddress = i.PrimaryEmailAddress,
						UserPrincipalName = i.UserPrincipalName
					}).ToList()
				};
		}
	}
}
