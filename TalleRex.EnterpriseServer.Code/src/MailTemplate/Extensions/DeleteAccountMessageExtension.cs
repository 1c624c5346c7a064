/*
 * Builds the model for the deleted-account mail in one of two shapes, for a failed or a successful
 * deletion. Both carry the account, organization and deleting user names and differ only in their
 * last field.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class DeleteAccountMessageExtension
    {
        /// <summary>
        /// Sets ExceptionMessage and leaves LinkToDeletedAccountDetails at its default.
        /// </summary>
        public static DeleteAccountMessage GetFailModel(string deletedAccountDisplayName, string organizationName, string deletedByUserDisplayName, string exceptionMessage)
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
        /// Sets the details link and leaves ExceptionMessage at its default.
        /// </summary>
        public static DeleteAccountMessage GetSuccessModel(string deletedAccountDisplayName, string organizationName, string deletedByUserDisplayName, string linkToDeletedAccountDetails)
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
