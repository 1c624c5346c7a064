/*
 * Declares a wizard with one method that creates a user account from a long list of options, plus
 * a parameterless Rollback.
 */
namespace TalleRex.EnterpriseServer.Code.Wiazards
{
    public interface IUserCreationWizard
    {
        /// <summary>
        /// Boolean flags choose optional steps, such as package, web site, FTP, mail and zone
        /// record creation, and the account and package letters. The result is an int.
        /// </summary>
        int CreateUserAccount(
                int parentPackageId
                , string username
                , string password
                , int roleId
                , string firstName
                , string lastName
                , string email
                , string secondaryEmail
                , bool htmlMail
                , bool sendAccountLetter
                , bool createPackage
                , int planId
                , bool sendPackageLetter
                , string domainName
                , bool tempDomain
                , bool createWebSite
                , bool createFtpAccount
                , string ftpAccountName
                , bool createMailAccount
                , string hostName
                , bool createZoneRecord);
        void Rollback();
    }
}
