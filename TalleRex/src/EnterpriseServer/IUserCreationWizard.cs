/*
 * Declares a user-creation contract. One call takes account details and flags for an optional
 * package, domain, web site, FTP account, mail account and zone record, while Rollback takes no
 * arguments.
 */
namespace TalleRex.EnterpriseServer
{
    public interface IUserCreationWizard
    {
        int CreateUserAccount(int parentPackageId, string username, string password, int roleId, string firstName, string lastName, string email, string secondaryEmail, bool htmlMail,
            bool sendAccountLetter, bool createPackage, int planId, bool sendPackageLetter, string domainName, bool tempDomain, bool createWebSite, bool createFtpAccount,
            string ftpAccountName, bool createMailAccount, string hostName, bool createZoneRecord);
        void Rollback();
    }
}
