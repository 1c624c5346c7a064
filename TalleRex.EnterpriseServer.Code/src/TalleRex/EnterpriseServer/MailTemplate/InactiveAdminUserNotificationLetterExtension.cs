/*
 * Builds the administrator's inactive-user digest across many organizations. GetInactiveUserList
 * runs twice per organization, once for users kept in the report and once for excluded users. Each
 * result list is sorted by organization name and leaves out organizations with no matching users.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class InactiveAdminUserNotificationLetterExtension
    {
        public static InactiveAdminUserNotificationLetter GetModel(List<InactiveOrganizationUsers> inactiveOrganizationUsers)
        {
            // Count() runs the deferred user query from GetInactiveUserList. Organizations whose
            // filtered list is empty are dropped, so an organization with only excluded users
            // appears in ExcludedUsers but not here.
            var inactiveUsers = inactiveOrganizationUsers.Select(u => new InactiveUser()
                {
                    InactiveUsers = InactiveUserNotificationLetterExtension.GetInactiveUserList(u.InactiveUsers),
                    OrganizationName = u.OrganizationName
                })
                .OrderBy(item => item.OrganizationName)
                .Where(o => o.InactiveUsers.Count() != 0)
                .ToList();


            // This is the same projection with excluded set to true, so it keeps only users
            // flagged ExcludedFromIUReport.
            var excludedUsers = inactiveOrganizationUsers.Select(u => new InactiveUser()
                {
                    InactiveUsers = InactiveUserNotificationLetterExtension.GetInactiveUserList(u.InactiveUsers, true),
                    OrganizationName = u.OrganizationName
                })
                .OrderBy(item => item.OrganizationName)
                .Where(o => o.InactiveUsers.Count() != 0)
                .ToList();


            var model = new InactiveAdminUserNotificationLetter
                {
                    InactiveUsers = inactiveUsers,
                    ExcludedUsers = excludedUsers
                };

            return model;
        }
    }
}
