using System;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers.Base.Mail;
using DomainType = TalleRex.EnterpriseServer.Base.Servers.DomainType;

namespace TalleRex.EnterpriseServer.Code.Packages
{
    /// <summary>
    /// A space with its first resources, as UserCreationWizard's CreateSpace makes them for a new account.
    /// </summary>
    public partial class PackageController
    {
        // As UserCreationWizard.CreateSpace: the space, then (createResources) the domain with its web site under
        // hostName, the mailbox owner@domain and the FTP account; no DNS zone or instant alias is asked for here. The
        // account's password is kept only as a hash, so the mailbox and FTP account get IUserController.GeneratePassword's
        // passwords (the summary letter lists the accounts). A failed step deletes the space again, as the wizard's
        // rollback does, and its code is the result.
        public PackageResult AddPackageWithResources(int userId, int planId, string spaceName, int statusId, bool sendLetter, bool createResources,
            string domainName, bool createWebSite, bool createFtpAccount, string ftpAccountName, bool createMailAccount, string hostName)
        {
            PackageResult result = AddPackageCore(userId, planId, spaceName, string.Empty, statusId, DateTime.Now, false, false);
            int packageId = result.Result;
            if (packageId <= 0 || !createResources)
            {
                if (packageId > 0 && sendLetter)
                {
                    SendPackageSummaryLetter(packageId, false);
                }

                return result;
            }

            UserInfo user = _userController.Value.GetUser(userId);
            int code = CreatePackageResources(packageId, user?.Username ?? spaceName, domainName, createWebSite, createFtpAccount, ftpAccountName,
                createMailAccount, hostName);
            if (code < 0)
            {
                DeletePackage(packageId);
                result.Result = code;
                return result;
            }

            if (sendLetter)
            {
                SendPackageSummaryLetter(packageId, false);
            }

            return result;
        }

        private int CreatePackageResources(int packageId, string username, string domainName, bool createWebSite, bool createFtpAccount,
            string ftpAccountName, bool createMailAccount, string hostName)
        {
            if (!string.IsNullOrEmpty(domainName))
            {
                int domainId = _serverController.Value.AddDomainWithProvisioning(packageId, domainName, DomainType.Domain, createWebSite, 0, 0,
                    false, false, false, hostName);
                if (domainId < 0)
                {
                    return domainId;
                }

                // a plan without a mail service gives the space no mailbox
                int mailServiceId = createMailAccount ? GetPackageServiceId(packageId, "Mail") : 0;
                if (mailServiceId > 0)
                {
                    int mailDomainId = _mailServerController.Value.AddMailDomain(packageId, mailServiceId, domainName);
                    if (mailDomainId < 0)
                    {
                        return mailDomainId;
                    }

                    int mailAccountId = _mailServerController.Value.AddMailAccount(new MailAccount
                    {
                        PackageId = packageId,
                        ServiceId = mailServiceId,
                        Name = username + "@" + domainName,
                        Password = _userController.Value.GeneratePassword()
                    });
                    if (mailAccountId < 0)
                    {
                        return mailAccountId;
                    }
                }
            }

            if (createFtpAccount)
            {
                int ftpAccountId = _ftpServerController.Value.AddFtpAccount(new FtpAccount
                {
                    PackageId = packageId,
                    Name = string.IsNullOrEmpty(ftpAccountName) ? username : ftpAccountName,
                    Password = _userController.Value.GeneratePassword(),
                    Folder = "\\",
                    CanRead = true,
                    CanWrite = true,
                    Enabled = true
                });
                if (ftpAccountId < 0)
                {
                    return ftpAccountId;
                }
            }

            return 0;
        }
    }
}
