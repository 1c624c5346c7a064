/*
 * Two factories build the delete-account notification model, and both fill in the deleted account,
 * its organization and the deleting user. The failure model adds the exception message and the
 * success model adds a link to the deleted account's details; each leaves the other's field unset.
 */
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;

namespace TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions
{
    public static class DeleteAccountMessageExtension
    {
        /// <summary>
        /// Used when the deletion failed: LinkToDeletedAccountDetails stays unset.
        /// </summary>
        public static DeleteAccountMessage GetFailModel(string deletedAccountDisplayName,
            string organizationName, string deletedByUserDisplayName, string exceptionMessage)
        {
            return new DeleteAccountMessage
            {
                DeletedAccountDisplayName = deletedAccountDisplayName,
                OrganizationName = organizationName,
                DeletedByUserDisplayName = deletedByUserDisplayName,
                ExceptionMessage = exceptionMessage
            };
        }

        /// <summary>
        /// Used when the deletion succeeded: ExceptionMessage stays unset.
        /// </summary>
        public static DeleteAccountMessage GetSuccessModel(string deletedAccountDisplayName,
            string organizationName, string deletedByUserDisplayName, string linkToDeletedAccountDetails)
        {
            return new DeleteAccountMessage
            {
                DeletedAccountDisplayName = deletedAccountDisplayName,
                OrganizationName = organizationName,
                DeletedByUserDisplayName = deletedByUserDisplayName,
                LinkToDeletedAccountDetails = linkToDeletedAccountDetails
            };
        }
    }
}
