/*
 * Builds the administrator letter listing, per organization, the users in missingO365Users and
 * those in missingADUsers. Both lists go through the same mapping: each organization's users are
 * sorted by DisplayName and UsersCount is taken from the source list. Organizations are then
 * ordered by name, and those with no inactive users are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public class MissingO365UserAdminNotificationLetterExtension
    {
        public static MissingO365UserAdminNotificationLetter GetModel(UserInfoInternal user, List<InactiveOrganizationUsers> missingO365Users,
            List<InactiveOrganizationUsers> missingADUsers)
        {
            // Because Where runs after ordering, an empty input list, or one holding only empty
            // organizations, gives an empty list rather than null.
            return new MissingO365UserAdminNotificationLetter
            {
                User = user,
                MissingUsers = missingO365Users
                    .Select(u => new MissingUserItem
                    {
                        InactiveUsers = u.InactiveUsers.OrderBy(u1 => u1.DisplayName),
                        OrganizationName = u.OrganizationName,
                        UsersCount = u.InactiveUsers.Count

                    }).OrderBy(item => item.OrganizationName).Where(o => o.InactiveUsers.Count() != 0).ToList(),
                MissingADUsers = missingADUsers
                    .Select(u => new MissingUserItem
                    {
                        InactiveUsers = u.InactiveUsers.OrderBy(u1 => u1.DisplayName),
                        OrganizationName = u.OrganizationName,
                        UsersCount = u.InactiveUsers.Count

                    }).OrderBy(item => item.OrganizationName).Where(o => o.InactiveUsers.Count() != 0).ToList()

            };
        }
    }
}
