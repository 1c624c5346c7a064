/*
 * Builds the letter about missing users for a single organization. It takes the first entry that
 * matches organizationData.OrganizationId from each of the two lists. When no entry matches, or
 * the matched entry has null InactiveUsers, an empty collection is used, so the lists assigned to
 * the letter are not null and their counts are 0.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

public static class MissingO365UserNotificationLetterExtension
{
    public static MissingO365UserNotificationLetter GetModel(UserInfoInternal user,
        InactiveOrganizationUsers organizationData, List<InactiveOrganizationUsers> missingO365Users, List<InactiveOrganizationUsers> missingADUsers)
    {
        var letter = new MissingO365UserNotificationLetter { User = user };

        var missingO365InactiveUsers = missingO365Users
            .FirstOrDefault(m => m.OrganizationId == organizationData.OrganizationId)?.InactiveUsers
            ?? [];

        var missingADInactiveUsers = missingADUsers
            .FirstOrDefault(m => m.OrganizationId == organizationData.OrganizationId)?.InactiveUsers
                                   ?? [];

        letter.OrganizationName = organizationData.OrganizationName;
        letter.MissingUsers = missingO365InactiveUsers;
        letter.MissingADUsers = missingADInactiveUsers;
        // The counts come from the same collections assigned just above, so they match the listed
        // users.
        letter.MissingAADUsersCount = missingO365InactiveUsers.Count;
        letter.MissingADUsersCount = missingADInactiveUsers.Count;

        return letter;
    }
}
