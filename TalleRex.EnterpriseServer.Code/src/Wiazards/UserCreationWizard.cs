using System;
using System.Collections.Generic;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.FtpServers;
using TalleRex.EnterpriseServer.Code.MailServers;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers.Base.Mail;
using DomainType = TalleRex.EnterpriseServer.Base.Servers.DomainType;

namespace TalleRex.EnterpriseServer.Code.Wiazards
{
    /// <summary>
    /// Creates an account under the owner of a parent space in one go: the user, optionally a space from a plan,
    /// its domain (with web site, DNS zone and instant alias), an FTP account and a mail account. Each step that
    /// succeeds leaves its undo here, so a failed step (or a caller's Rollback) removes what this instance made.
    /// </summary>
    public class UserCreationWizard : IUserCreationWizard
    {
        private const string MailGroupName = "Mail";

        private readonly SecurityContext _securityContext;

        private readonly Defer<IUserController> _userController;

        private readonly Defer<IPackageController> _packageController;

        private readonly Defer<IServerController> _serverController;

        private readonly Defer<IFtpServerController> _ftpServerController;

        private readonly Defer<IMailServerController> _mailServerController;

        // Undo steps of what this instance created, the latest on top.
        private readonly Stack<Action> _rollbackActions = new Stack<Action>();

        public UserCreationWizard(SecurityContext securityContext, Defer<IUserController> userController, Defer<IPackageController> packageController,
            Defer<IServerController> serverController, Defer<IFtpServerController> ftpServerController, Defer<IMailServerController> mailServerController)
        {
            _securityContext = securityContext;
            _userController = userController;
            _packageController = packageController;
            _serverController = serverController;
            _ftpServerController = ftpServerController;
            _mailServerController = mailServerController;
        }

        public int CreateUserAccount(int parentPackageId, string username, string password, int roleId, string firstName, string lastName,
            string email, string secondaryEmail, bool htmlMail, bool sendAccountLetter, bool createPackage, int planId, bool sendPackageLetter,
            string domainName, bool tempDomain, bool createWebSite, bool createFtpAccount, string ftpAccountName, bool createMailAccount,
            string hostName, bool createZoneRecord)
        {
            // check account
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.Active);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            // the new user belongs to the owner of the parent space
            int packageCheck = _securityContext.CheckPackage(parentPackageId, DemandPackage.IsActive);
            if (packageCheck < 0)
            {
                return packageCheck;
            }

            PackageInfo parentPackage = _packageController.Value.GetPackage(parentPackageId);

            var user = new UserInfo
            {
                OwnerId = parentPackage.UserId,
                RoleId = roleId,
                StatusId = (int)UserStatus.Active,
                Username = username,
                FirstName = firstName,
                LastName = lastName,
                Email = email,
                SecondaryEmail = secondaryEmail,
                HtmlMail = htmlMail
            };

            int userId = _userController.Value.AddUser(user, sendAccountLetter, password);
            if (userId < 0)
            {
                return userId;
            }

            _rollbackActions.Push(() => _userController.Value.DeleteUser(userId));

            if (!createPackage)
            {
                return userId;
            }

            int result = CreateSpace(userId, username, password, planId, domainName, tempDomain, createWebSite, createFtpAccount, ftpAccountName,
                createMailAccount, hostName, createZoneRecord, out int packageId);
            if (result < 0)
            {
                Rollback();
                return result;
            }

            if (sendPackageLetter)
            {
                _packageController.Value.SendPackageSummaryLetter(packageId, true);
            }

            return userId;
        }

        public void Rollback()
        {
            while (_rollbackActions.Count > 0)
            {
                _rollbackActions.Pop()();
            }
        }

        /// <summary>
        /// The space from the plan and the resources asked for in it; a negative result code at the first step that fails.
        /// </summary>
        private int CreateSpace(int userId, string username, string password, int planId, string domainName, bool tempDomain,
            bool createWebSite, bool createFtpAccount, string ftpAccountName, bool createMailAccount, string hostName, bool createZoneRecord,
            out int packageId)
        {
            PackageResult packageResult = _packageController.Value.AddPackage(userId, planId, username, string.Empty, (int)PackageStatus.Active, DateTime.Now, false);
            packageId = packageResult.Result;
            if (packageId < 0)
            {
                return packageId;
            }

            int createdPackageId = packageId;
            _rollbackActions.Push(() => _packageController.Value.DeletePackage(createdPackageId));

            if (!string.IsNullOrEmpty(domainName))
            {
                // The domain brings its web site (under hostName), its DNS zone and its instant alias (the temporary domain).
                int domainId = _serverController.Value.AddDomainWithProvisioning(packageId, domainName, DomainType.Domain, createWebSite, 0, 0,
                    createZoneRecord, tempDomain, false, hostName);
                if (domainId < 0)
                {
                    return domainId;
                }

                _rollbackActions.Push(() => _serverController.Value.DeleteDomain(domainId));

                if (createMailAccount)
                {
                    int mailResult = CreateMailAccount(packageId, username, password, domainName);
                    if (mailResult < 0)
                    {
                        return mailResult;
                    }
                }
            }

            if (createFtpAccount)
            {
                var ftpAccount = new FtpAccount
                {
                    PackageId = packageId,
                    Name = string.IsNullOrEmpty(ftpAccountName) ? username : ftpAccountName,
                    Password = password,
                    Folder = "\\",
                    CanRead = true,
                    CanWrite = true,
                    Enabled = true
                };

                int ftpAccountId = _ftpServerController.Value.AddFtpAccount(ftpAccount);
                if (ftpAccountId < 0)
                {
                    return ftpAccountId;
                }

                _rollbackActions.Push(() => _ftpServerController.Value.DeleteFtpAccount(ftpAccountId));
            }

            return 0;
        }

        /// <summary>
        /// The domain on the space's mail service and the user's mailbox in it, with the account's password.
        /// </summary>
        private int CreateMailAccount(int packageId, string username, string password, string domainName)
        {
            // a plan without a mail service gives the space no mailbox to create
            int serviceId = _packageController.Value.GetPackageServiceId(packageId, MailGroupName);
            if (serviceId <= 0)
            {
                return 0;
            }

            int mailDomainId = _mailServerController.Value.AddMailDomain(packageId, serviceId, domainName);
            if (mailDomainId < 0)
            {
                return mailDomainId;
            }

            _rollbackActions.Push(() => _mailServerController.Value.DeleteMailDomain(mailDomainId));

            var mailAccount = new MailAccount
            {
                PackageId = packageId,
                ServiceId = serviceId,
                Name = username + "@" + domainName,
                Password = password
            };

            int mailAccountId = _mailServerController.Value.AddMailAccount(mailAccount);
            if (mailAccountId < 0)
            {
                return mailAccountId;
            }

            _rollbackActions.Push(() => _mailServerController.Value.DeleteMailAccount(mailAccountId));
            return 0;
        }
    }
}
