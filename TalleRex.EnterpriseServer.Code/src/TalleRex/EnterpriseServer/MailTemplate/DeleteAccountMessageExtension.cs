/*
 * Builds the delete-account notification model for either outcome. Both factories copy the
 * account, organization and acting user names; the failure model adds only the exception message
 * and the success model only the link to the deleted account's details, so the other field keeps
 * its default.
 */
namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class DeleteAccountMessageExtension
    {
        public static MailTemplate.Models.DeleteAccountMessage GetFailModel(string deletedAccountDisplayName, string organizationName, string deletedByUserDisplayName, string exceptionMessage)
        {
            return new MailTemplate.Models.DeleteAccountMessage
            {
                DeletedAccountDisplayName = deletedAccountDisplayName,
                OrganizationName = organizationName,
                DeletedByUserDisplayName = deletedByUserDisplayName,
                ExceptionMessage = exceptionMessage
            };
        }

        public static MailTemplate.Models.DeleteAccountMessage GetSuccessModel(string deletedAccountDisplayName, string organizationName, string deletedByUserDisplayName, string linkToDeletedAccountDetails)
        {
            return new MailTemplate.Models.DeleteAccountMessage
            {
                DeletedAccountDisplayName = deletedAccountDisplayName,
                OrganizationName = organizationName,
                DeletedByUserDisplayName = deletedByUserDisplayName,
                LinkToDeletedAccountDetails = linkToDeletedAccountDetails
            };
        }
    }
}
