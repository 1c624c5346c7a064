/*
 * Builds the mail model that lists pending password changes for one organization. Each entry maps
 * to a row holding its account name, display name, primary email address and user principal name,
 * in input order.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class PasswordChangesPandingReportLetterExtension
    {
        public static PasswordChangesPandingReportLetter GetModel(UserInfo user, string organizationName, List<PasswordResetStateExtended> list)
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
