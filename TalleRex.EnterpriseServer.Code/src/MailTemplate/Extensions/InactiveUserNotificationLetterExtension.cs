/*
 * Turns an organization's user records into display rows for the inactive-user mail, split by the
 * ExcludedFromIUReport flag into reported and excluded lists. Dates, the disabled flag and the
 * account type become short text through the private formatters. Rows are ordered by last name,
 * then first name.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class InactiveUserNotificationLetterExtension
    {
        public static InactiveUserNotificationLetter GetModel(InactiveOrganizationUsers inactiveOrganizationUser)
        {
            return new InactiveUserNotificationLetter
            {
                OrganizationName = inactiveOrganizationUser.OrganizationName,
                InactiveUsers = GetInactiveUserList(inactiveOrganizationUser.InactiveUsers),
                ExcludedUsers = GetInactiveUserList(inactiveOrganizationUser.InactiveUsers, true),
            };
        }

        /// <summary>
        /// The excluded argument picks which side of the flag is returned, and the default false
        /// gives users still in the report. The result is a deferred query, re-run each time it is
        /// enumerated.
        /// </summary>
        public static IEnumerable<InactiveUserItem> GetInactiveUserList(List<OrganizationUserExtra> users, bool excluded = false)
        {
            return users.Where(u => u.ExcludedFromIUReport == excluded)
                .Select(i => new InactiveUserItem
                {
                    LastName = i.LastName,
                    FirstName = i.FirstName,
                    Email = i.PrimaryEmailAddress,
                    LastLogin = PrepareLastLoginView(i.LastLoginTime),
                    PwdLastSet = PreparePwdLastSetView(i.PasswordLastSet),
                    Disabled = PrepareDisabledView(i.Disabled),
                    HasMailbox = PrepareHasMailboxView(i.AccountType),
                    DisplayName = i.DisplayName,
                })
                .OrderBy(item => item.LastName)
                .ThenBy(item => item.FirstName);
        }

        private static string PrepareLastLoginView(DateTime lastLogin)
        {
            // Any time on or before 1 January 1950, such as DateTime.MinValue, counts as never
            // logged in. Later times use the current culture's default format.
            return lastLogin <= new DateTime(1950, 1, 1)
                ? "Never"
                : lastLogin.ToString();
        }

        private static string PreparePwdLastSetView(DateTime pwdLastSet)
        {
            // Only the exact default DateTime shows Never, so an old real date is printed as is.
            return pwdLastSet == new DateTime() ? "Never" : pwdLastSet.ToString();
        }

        private static string PrepareDisabledView(bool disabled)
        {
            return disabled ? "Yes" : "No";
        }

        private static string PrepareHasMailboxView(ExchangeAccountType accountType)
        {
            // Only Mailbox and SharedMailbox count as having a mailbox, and every other account
            // type gives No.
            return accountType == ExchangeAccountType.Mailbox || accountType == ExchangeAccountType.SharedMailbox
                ? "Yes"
                : "No";
        }
    }
}
