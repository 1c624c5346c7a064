/*
 * Builds the inactive-user notice for one organization and supplies the shared row builder that
 * the admin digest also calls. The builder splits users by their report-exclusion flag, turns
 * dates, flags and account type into display strings, and sorts the rows by last name and then
 * first name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class InactiveUserNotificationLetterExtension
    {
        public static InactiveUserNotificationLetter GetModel(InactiveOrganizationUsers inactiveOrganizationUser)
        {
            return new InactiveUserNotificationLetter
            {
                OrganizationName = inactiveOrganizationUser.OrganizationName,
                InactiveUsers = GetInactiveUserList(inactiveOrganizationUser.InactiveUsers),
                ExcludedUsers = GetInactiveUserList(inactiveOrganizationUser.InactiveUsers, true)
            };
        }

        /// <summary>
        /// Keeps only users whose ExcludedFromIUReport equals excluded, so the default call returns
        /// included users and the call with true returns excluded ones. The result is deferred: it
        /// is evaluated each time it is enumerated.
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
                    DisplayName = i.DisplayName
                })
                .OrderBy((item => item.LastName))
                .ThenBy(item => item.FirstName);
        }

        private static string PrepareLastLoginView(DateTime lastLogin)
        {
            // Any last-login time at or before this fixed cutoff shows as "Never", not just the
            // default value. Later times use DateTime.ToString with the current culture.
            if (lastLogin <= new DateTime(1950, 1, 1))
            {
                return "Never";
            }

            return lastLogin.ToString();
        }

        private static string PreparePwdLastSetView(DateTime pwdLastSet)
        {
            // Only the exact default DateTime (DateTime.MinValue) counts as "Never" here. Any
            // other value, however early, is printed as a date.
            if (pwdLastSet == default(DateTime))
            {
                return "Never";
            }

            return pwdLastSet.ToString();
        }

        private static string PrepareDisabledView(bool disabled)
        {
            return disabled ? "Yes" : "No";
        }
        /// <summary>
        /// Only ExchangeAccountType.Mailbox gives "Yes"; every other account type shows "No".
        /// </summary>
        private static string PrepareHasMailboxView(ExchangeAccountType accountType)
        {
            return  accountType == ExchangeAccountType.Mailbox ? "Yes" : "No";
        }
    }
}
