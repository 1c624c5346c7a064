/*
 * Builds the success model for a OneDrive ownership message. It copies the deleted account,
 * organization, deleting user, OneDrive link and retention days into the letter unchanged.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

public static class NewOneDriveOwnerMessageExtension
{
    public static NewOneDriveOwnerMessage GetSuccessModel(string deletedAccountDisplayName, string organizationName,
        string deletedByUserDisplayName, string linkToOneDrive, int retentionDays)
    {
        return new NewOneDriveOwnerMessage
        {
            DeletedAccountDisplayName = deletedAccountDisplayName,
            OrganizationName = organizationName,
            DeletedByUserDisplayName = deletedByUserDisplayName,
            LinkToOneDrive = linkToOneDrive,
            RetentionDays = retentionDays,
        };
    }
}
