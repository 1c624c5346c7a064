/*
 * Builds the admin digest of inactive users across several organizations by reusing the
 * per-organization list builder twice. One pass collects users still reported and the other
 * collects users excluded from the report. Each list holds one entry per organization, ordered by
 * organization name.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class InactiveAdminUserNotificationLetterExtension
    {
        public static InactiveAdminUserNotificationLetter GetModel(List<InactiveOrganizationUsers> inactiveOrganizationUsers)
        {
            // Organizations whose filtered list is empty are dropped. An organization with only
            // excluded users therefore appears only in ExcludedUsers, and one with none excluded
            // appears only in InactiveUsers.
            var inactiveUser =
                inactiveOrganizationUsers.Select(u => new Base.MailTemplate.Models.InactiveUser
                {
                    InactiveUsers = InactiveUserNotificationLetterExtension.GetInactiveUserList(u.InactiveUsers),
                    OrganizationName = u.OrganizationName
                })
                .OrderBy(item => item.OrganizationName)
                .Where(o => o.InactiveUsers.Count() != 0);


            var excludedUsers =
              inactiveOrganizationUsers.Select(u => new Base.MailTemplate.Models.InactiveUser
              {
                  InactiveUsers = InactiveUserNotificationLetterExtension.GetInactiveUserList(u.InactiveUsers, true),
                  OrganizationName = u.OrganizationName
              })
              .OrderBy(item => item.OrganizationName)
              .Where(o => o.InactiveUsers.Count() != 0);
           
            // ToList runs both deferred queries here.
            return new InactiveAdminUserNotificationLetter
            {
                InactiveUsers = inactiveUser.ToList(),
                ExcludedUsers = excludedUsers.ToList()
            };
        }
    }
}
