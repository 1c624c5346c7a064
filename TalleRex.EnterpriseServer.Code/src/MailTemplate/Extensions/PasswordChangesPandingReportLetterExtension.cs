/*
 * Builds the mail-template model for a pending password-change report. The recipient and
 * organization name are copied as given. Each extended password-reset state becomes a report item
 * that keeps only the account name, display name, primary email and user principal name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
	public static class PasswordChangesPandingReportLetterExtension
	{
		public static PasswordChangesPandingReportLetter GetModel(this UserInfo user, string organizationName, List<PasswordResetStateExtended> list)
		{
			return new PasswordChangesPandingReportLetter
			{
				User = user,
				OrganizationName = organizationName,
				Items = list.Select(i => new PasswordChangesPandingReportItem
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
