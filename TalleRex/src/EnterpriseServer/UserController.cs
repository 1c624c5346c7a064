/*
 * Manages user accounts for the enterprise server: sign-in checks, account creation and updates,
 * status changes that spread to peers, child users and packages, per-user settings, peer roles,
 * invitations, password recovery, and templated mail or SMS notices. Most public methods open a
 * task on the task manager, do their work through the data provider or other controllers, and
 * complete the task in a finally block, so an error is logged before it is rethrown. Settings are
 * read and written through GetUserSettings and UpdateUserSettings, which also decrypt and encrypt
 * flagged values. Password-policy values come from one semicolon-separated policy string that
 * GetCynedexPolicyParts splits, and are read by index. Notices follow one path: GetMailTemplate, a
 * model's template hashtable, EvaluateTemplate, then the mail helper or SendSms.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using LukeSkywalker.IPNetwork;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.Core.Common;
using TalleRex.Core.Common.Providers.Base.Virtualization;
using TalleRex.CoreBase.TemplateEngine;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Background;
using TalleRex.CoreEnterpriseServer.Base;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Base.Common;
using TalleRex.CoreEnterpriseServer.Base.Data;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
using TalleRex.CoreEnterpriseServer.Base.Users;
using TalleRex.CoreEnterpriseServer.Base.Users.Security;
using TalleRex.CoreEnterpriseServer.BLL;
using TalleRex.CoreEnterpriseServer.Code;
using TalleRex.CoreEnterpriseServer.Code.Background.Repositories;
using TalleRex.CoreEnterpriseServer.Code.Common;
using TalleRex.CoreEnterpriseServer.Code.Data;
using TalleRex.CoreEnterpriseServer.Code.Data.Common;
using TalleRex.CoreEnterpriseServer.Code.DomainLookup;
using TalleRex.CoreEnterpriseServer.Code.MailTemplate;
using TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.CoreEnterpriseServer.Code.MailTemplate.Models;
using TalleRex.CoreEnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.CoreEnterpriseServer.Code.Scheduling;
using TalleRex.CoreEnterpriseServer.Code.Scheduling.Helper;
using TalleRex.CoreEnterpriseServer.Code.WhoisProvider;
using TalleRex.CoreEnterpriseServer.ControlsForAjax;
using TalleRex.CoreEnterpriseServer.Internal.Attributes;
using TalleRex.CoreEnterpriseServer.LANCWrapper;
using TalleRex.CoreEnterpriseServer.MailTemplate;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.CoreEnterpriseServer.Portal;
using TalleRex.CoreEnterpriseServer.Tools;
using TalleRex.CoreEnterpriseServer.WHOIS;
using TalleRex.CryptographyShared.Cryptography;
using TalleRex.EnterpriseServer.Base.Common.ExchangeServerInfo;
using TalleRex.EnterpriseServer.Base.Common.OfficeServices;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.ExchangeServices;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Metadata;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Office365services;
using TalleRex.EnterpriseServer.Code.Services;
using TalleRex.EnterpriseServer.Code.Users.Helpers;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Extensions;
using TalleRex.Loggable;
using TalleRex.Taskable;
using TalleRex.VirtualizationSolution.WindowsAzure.Helpers;
using Twilio.Rest.Api.V2010.Account;
using Utils = TalleRex.CoreEnterpriseServer.Utils;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Every dependency is held as a Lazy wrapper, so each collaborator is created only when its
    /// Value is first read. The only mutable state the controller owns is the lock object used by
    /// restore-code checks.
    /// </summary>
    public class UserController : BaseDbContextController, IUserController
    {
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IVirtualizationServerController2016> _virtualizationServerController2016;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<ISystemController> _systemController;
        private readonly Lazy<IServerController> _serverController;
        private readonly Lazy<ISchedulerTaskHelper> _schedulerTaskHelper;
        private readonly Lazy<ITaskController> _taskController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IFilesController> _filesController;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IDataProvider> _dataProvider;
        private readonly Lazy<IMemoryCache> _memoryCache;
        private readonly Lazy<IDomainRegistrarController> _domainRegistrat;
        private readonly Lazy<IEcommerceController> _ecommerce;
        private readonly Lazy<IBelnetiaController> _belnetiaController;
        private readonly Lazy<IBackgroundController> _backgroundController;
        private readonly Lazy<IOrganizationFoldersManager> _spaceFoldersManager;
        private readonly Lazy<IEcommerceController> _ecommerceController;
        private readonly ApiEnviromentHelper _apiEnviromentHelper;
        /// <summary>
        /// Used in two ways below: as the user id whose settings hold system-wide values such as
        /// branding, the bot API key and some mail templates, and as the actor id passed to
        /// ChangeUserPassword by the self-service password flows.
        /// </summary>
        public const int systemPackageId = 1;
        /// <summary>
        /// Starting XML for a user's AdditionalParams when none is stored yet. AddUserVLan and
        /// DeleteUserVLan parse it and expect a VLans element under the root.
        /// </summary>
        private const string userAdditionalParamsTemplate = "<Params><VLans/></Params>";

        /// <summary>
        /// Prefix for the embedded default templates. GetMailTemplate appends the template name and
        /// an extension such as ".subject", ".html", ".txt" or ".sms", and inserts
        /// mailTemplateNoChanges before the extension for the no-changes variants.
        /// </summary>
        private const string mailTemplateresourceName = @"TalleRex.EnterpriseServer.Code.MailTemplate.DefaultTemplate.";
        private const string mailTemplateNoChanges = "NoChanges";

        /// <summary>
        /// Shared by every call to CheckUserRestoreCode on this instance, so its two-second secure
        /// delays run one after another rather than in parallel.
        /// </summary>
        private readonly object lockObj = new object();

        #region Constructors

        /// <summary>
        /// Only stores the wrappers and resolves nothing. IEcommerceController is injected twice:
        /// _ecommerce serves UpdateUserInternal and DeleteUserAsync, while _ecommerceController
        /// serves the photo uploads in AddUser and UpdateUserSettings.
        /// </summary>
        public UserController(Lazy<SecurityContext> securityContext, Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController, Lazy<IPackageController> packageController, Lazy<IVirtualizationServerController2016> virtualizationServerController2016, Lazy<IOrganizationController> organizationController, Lazy<ISystemController> systemController, Lazy<IServerController> serverController, Lazy<ISchedulerTaskHelper> schedulerTaskHelper, Lazy<ITaskController> taskController, ApiEnviromentHelper apiEnviromentHelper, Lazy<ITaskManager> taskManager, Lazy<IFilesController> filesController, Lazy<IMailHelper> mailHelper, Lazy<IDataProvider> dataProvider, Lazy<IMemoryCache> memoryCache, Lazy<IDomainRegistrarController> domainRegistrat, Lazy<IEcommerceController> ecommerce, Lazy<IBelnetiaController> belnetiaController, Lazy<IEcommerceController> ecommerceController, Lazy<IBackgroundController> backgroundController, Lazy<IOrganizationFoldersManager> spaceFoldersManager)
        {
            _ecommerceController = ecommerceController;
            _belnetiaController = belnetiaController;
            _backgroundController = backgroundController;
            _spaceFoldersManager = spaceFoldersManager;
            _apiEnviromentHelper = apiEnviromentHelper;
            _dataProvider = dataProvider;
            _memoryCache = memoryCache;
            _domainRegistrat = domainRegistrat;
            _ecommerce = ecommerce;
            _securityContext = securityContext;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _packageController = packageController;
            _virtualizationServerController2016 = virtualizationServerController2016;
            _organizationController = organizationController;
            _systemController = systemController;
            _serverController = serverController;
            _schedulerTaskHelper = schedulerTaskHelper;
            _taskController = taskController;
            _taskManager = taskManager;
            _filesController = filesController;
            _mailHelper = mailHelper;
        }

        #endregion

        #region User

        /// <summary>
        /// Looks the name up through the internal lookup, which passes no acting user, so the
        /// result does not depend on who is calling. AddUser relies on this for its duplicate
        /// check.
        /// </summary>
        public bool UserExists(string username)
        {
            return GetUserInternally(username) != null;
        }

        /// <summary>
        /// Branding is read from the settings of account systemPackageId rather than from the
        /// caller's own settings, so every caller gets the same logotype.
        /// </summary>
        public string GetLogotypeImageData()
        {
            return this.GetUserSettings(systemPackageId, UserSettings.BRANDING_POLICY)[UserSettings.LOGOTYPE_IMAGE_DATA];
        }

        /// <summary>
        /// Returns 0 on success and a negative business code otherwise. The checks run in a fixed
        /// order: missing or disabled user, IP filter, lockout recalculation, lockout, password or
        /// failed two-factor step, password expiry, cancelled or pending status, outstanding peer
        /// or user invitation, and external login. The last login is written only after all of them
        /// pass.
        /// </summary>
        public int AuthenticateUser(string username, string password, string ip, bool? twoFactorWasCorrect = null)
        {
            // The task is opened before the lookup, so even an unknown username leaves a task
            // record with the caller's IP.
            _taskManager.Value.StartTask("USER", "AUTHENTICATE", username);
            _taskManager.Value.WriteParameter("IP", ip);

            int result = 0;

            try
            {
                UserInfoInternal user = GetUserInternally(username);
                if (user == null)
                {
                    _taskManager.Value.WriteWarning("Wrong username");
                    return -109;
                }
                if (user.LoginStatus == UserLoginStatus.Disabled)
                {
                    _taskManager.Value.WriteWarning("User disabled");
                    return BusinessErrorCodes.ERROR_USER_DISABLED;
                }

                // check IP address
                SystemSettings clientIpFilterSetting = _systemController.Value.GetSystemSettings(SystemSettings.CLIENT_IP_FILTER_SETTING);

                if (clientIpFilterSetting != null)
                {
                    if (Utils.ParseBool(clientIpFilterSetting[SystemSettings.CLIENT_IP_FILTER], false))
                    {
                        // A failed check rejects the login only when the user actually has
                        // restriction entries. An empty list lets the login through even though
                        // the method returned false.
                        if (!CheckIPAccessRestrictions(user, ip, out var hasIpEntries))
                        {
                            if (hasIpEntries)
                            {
                                _taskManager.Value.WriteWarning("Rejected admin IP");
                                return BusinessErrorCodes.ERROR_IP_REJECTED_ADMIN;
                            }
                        }
                    }
                }

                // The policy settings are read for every login, but they are only used when the
                // user has an enforced policy. The four limits keep -1 when there is no policy
                // string.
                UserSettings userPolicy = GetUserSettings(user.UserId, UserSettings.CYNEDEX_POLICY);
                int maxUserFailedLogins = -1;
                int minutesUserLockout = -1;
                int numberOfLoginAttempsLockoutCounter = -1;
                int passwordAge = -1;
                if (user.HasEnforcedPolicy)
                {
                    if (!string.IsNullOrEmpty(userPolicy["PasswordPolicy"]))
                    {
                        string policy = userPolicy["PasswordPolicy"];
                        try
                        {
                            // The policy string is split on semicolons and read by index: part 7
                            // is the failed-login limit, part 9 the lockout minutes, part 10 the
                            // attempt counter window, and part 13 the password age in days. Each
                            // read falls back to -1.
                            string[] p = policy.Split(';');
                            maxUserFailedLogins = Utils.GetPartsValueSafe(p, 7, -1);
                            minutesUserLockout = Utils.GetPartsValueSafe(p, 9, -1);
                            numberOfLoginAttempsLockoutCounter = Utils.GetPartsValueSafe(p, 10, -1);
                            passwordAge = Utils.GetPartsValueSafe(p, 13, -1);
                        }
                        catch (Exception ex)
                        {
                            _taskManager.Value.WriteError(ex, "Error getting Password Policy from TalleRex Policy");
                        }
                    }

                    // Lockout state is recalculated in the database before it is tested. The user
                    // is then reloaded so the LockedOut test below sees the LoginStatus that the
                    // recalculation may just have changed.
                    _dataProvider.Value.RecalcUserLockout(user.UserId, minutesUserLockout, maxUserFailedLogins, numberOfLoginAttempsLockoutCounter);

                    user = GetUserInternally(username);
                }


                if (user.LoginStatus == UserLoginStatus.LockedOut)
                {
                    _taskManager.Value.WriteWarning("User locked out");
                    return BusinessErrorCodes.ERROR_USER_LOCKEDOUT;
                }


                // A password is checked only when one is stored. A twoFactorWasCorrect of false
                // fails the login exactly like a wrong password, even when the password matches,
                // while null means no second factor was involved.
                if (!string.IsNullOrEmpty(user.Password))
                {
                    if (((twoFactorWasCorrect != null && twoFactorWasCorrect == false)) || (!CryptoUtils.VerifyPassword(password, user, _memoryCache.Value)))
                    {
                        // Failed attempts are counted only under an enforced policy with a
                        // non-negative limit, so users without a policy never get locked out by
                        // this path.
                        if (maxUserFailedLogins >= 0 && user.HasEnforcedPolicy)
                        {
                            _dataProvider.Value.UpdateUserFailedLoginAttempt(user.UserId, maxUserFailedLogins, false);
                        }
                        _taskManager.Value.WriteWarning("Wrong password");
                        return BusinessErrorCodes.ERROR_USER_WRONG_PASSWORD;
                    }
                }

                if (user.HasEnforcedPolicy)
                {
                    UserSettings passwordNeverExpiresSettings = GetUserSettings(user.UserId, UserSettings.PASSWORD_NEVER_EXPIRES);
                    bool passwordNeverExpires = false;
                    if (passwordNeverExpiresSettings?.SettingsArray != null)
                    {
                        passwordNeverExpires = passwordNeverExpiresSettings.GetBool(UserSettings.PASSWORD_NEVER_EXPIRES);
                    }

                    // With passwordAge 90, a password changed 100 days ago gives an expiry 10 days
                    // in the past, so the login is refused as expired unless the user's
                    // never-expires setting is true. An age of 0 or -1 skips the check.
                    if (passwordAge > 0)
                    {
                        if (user.PasswordChanged.Value.AddDays(passwordAge) < DateTime.Now && !passwordNeverExpires)
                        {
                            return BusinessErrorCodes.USER_PASSWORD_EXPIRED;
                        }
                    }
                }

                if (user.Status == UserStatus.Cancelled)
                {
                    _taskManager.Value.WriteWarning("Account cancelled");
                    return BusinessErrorCodes.ERROR_USER_ACCOUNT_CANCELLED;
                }

                if (user.Status == UserStatus.Pending)
                {
                    _taskManager.Value.WriteWarning("Account pending");
                    return BusinessErrorCodes.ERROR_USER_ACCOUNT_PENDING;
                }
                // A peer whose temporary-password flag is still set must finish the invitation
                // first. When the invitation row is gone it has to be reissued, so a different
                // code is returned for that case.
                if (user.IsPeer && !string.IsNullOrEmpty(GetUserSettings(user.UserId, UserSettings.PEER_SET_TEMP_PASSWORD)[UserSettings.PEER_SET_TEMP_PASSWORD]))
                {
                    return GetPeerInvitationByUserId(user.UserId) == null
                         ? BusinessErrorCodes.ERROR_PEER_REINVITE_REQUIRED
                         : BusinessErrorCodes.ERROR_PEER_INVITE_REQUIRED;
                }

                // When the invitation-sent flag is set but no invitation row exists any more, the
                // flag is cleared and the login continues. The invitation has to be handled first
                // only while a row is present.
                if (!string.IsNullOrEmpty(GetUserSettings(user.UserId, UserSettings.USER_INVITATION_SENT)[UserSettings.USER_INVITATION_SENT]))
                {
                    using (var db = CreateDbContext())
                    {
                        if (db.UserInvitations.FirstOrDefault(i => i.UserId == user.Id) != null)
                        {
                            return BusinessErrorCodes.ERROR_USER_INVITE_REQUIRED;
                        }
                        UpdateUserInvitedSetting(user.Id, null);
                    }
                }


                // Accounts that require external login reject a plain password. The code returned
                // depends on whether any external identity is already linked to the account.
                if (user.RequireExternalLogin && !ExternalLoginUtils.IsExternalLogin(password))
                {
                    return AnyExternalLoginIdentity(user.UserId) ? BusinessErrorCodes.ERROR_USER_WRONG_ACTIVE_DIRECTORY_PASSWORD : BusinessErrorCodes.ERROR_USER_REQUIRE_ACTIVE_DIRECTORY_LOGIN;
                }

                _dataProvider.Value.SetUserLastLogin(user.Id);

                // A user with no stored password passes all checks but gets a confirm-password
                // code instead of 0, so the caller can ask for a new password.
                return string.IsNullOrEmpty(user.Password) ? BusinessErrorCodes.ERROR_USER_CHANGE_PASSWORD_CONFIRM : result;
            }
            catch (Exception ex)
            {
                // WriteError returns the exception it logged, which is then thrown from here.
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns true when restrictions are disabled or empty, or when the remote address falls
        /// inside one of the listed entries. hasipentries reports whether the list had at least one
        /// entry, which AuthenticateUser uses to decide whether a false result really rejects the
        /// login.
        /// </summary>
        private bool CheckIPAccessRestrictions(UserInfoInternal user, string remoteIP, out bool hasipentries)
        {
            var result = false;
            bool ipmatched = false;
            hasipentries = false;
            UserSettings settings = null;


            try
            {
                // Peers read the setting with inheritance, so an owner's restrictions cover its
                // peers. Other users read only their own setting; an inherited value from a parent
                // account is replaced by an empty one.
                if (user.IsPeer)
                {
                    settings = GetUserSettings(user.UserId, UserSettings.CYNEDEX_IP_ADDRESS_RESTRICTIONS_SETTINGS);
                }
                else
                {
                    settings = GetUserSettingsNotInherited(user.UserId, UserSettings.CYNEDEX_IP_ADDRESS_RESTRICTIONS_SETTINGS);
                }


                // bool.Parse accepts only true or false in any letter case. Any other stored text
                // throws, and the exception reaches AuthenticateUser through the rethrowing catch
                // below.
                if (bool.Parse(settings[UserSettings.CYNEDEX_PORTAL_IP_ADDRESS_RESTRICTIONS_ENABLED] ?? "false") && settings.SettingsArray != null && settings.SettingsArray.Length != 0 && !String.IsNullOrEmpty(settings[UserSettings.CYNEDEX_PORTAL_IP_ADDRESS_RESTRICTIONS]))
                {
                    var restrictions = settings[UserSettings.CYNEDEX_PORTAL_IP_ADDRESS_RESTRICTIONS];
                    if (!String.IsNullOrEmpty(restrictions))
                    {
                        // Entries may be separated by commas or line breaks, and empty pieces are
                        // dropped, so a trailing comma or blank line adds no entry.
                        var restrictionsSplit = restrictions.Split(new[] { ',', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                        if (restrictionsSplit.Length > 0)
                        {
                            hasipentries = true;
                            // The remote address is parsed outside the per-entry handling, so an
                            // unparsable client IP throws instead of being treated as a mismatch.
                            var remoteIPObj = IPNetwork.Parse(dCheckIP(remoteIP));

                            try
                            {
                                foreach (var tmp in restrictionsSplit)
                                {
                                    IPNetwork cidrObj;
                                    try
                                    {
                                        // A bare address becomes a single-host network through
                                        // dCheckIP, so an exact address and a CIDR block can be
                                        // mixed in one list. An entry written as a /24 network
                                        // matches any client sharing its first three octets.
                                        cidrObj = IPNetwork.Parse(dCheckIP(tmp));
                                    }
                                    catch (Exception)
                                    {
                                        // invalid entries in the restriction list are ignored
                                        continue;
                                    }

                                    // The first containing entry ends the loop. Order in the list
                                    // does not change the outcome, only how many entries are
                                    // parsed.
                                    ipmatched = IPNetwork.Contains(cidrObj, remoteIPObj);
                                    if (ipmatched)
                                    {
                                        break;
                                    }
                                }
                                if (ipmatched)
                                {
                                    result = true;
                                }
                            }
                            catch (Exception)
                            {
                                // invalid entries in the restriction list are ignored
                            }
                        }
                    }
                }
                else
                {
                    result = true;
                }


            }

            catch (Exception)
            {
                throw;
            }
            return result;

        }


        /// <summary>
        /// Turns a bare address into a one-host CIDR string: text containing a dot gets "/32", text
        /// containing a colon gets "/128", and anything that already has a slash or matches neither
        /// is returned unchanged.
        /// </summary>
        private string dCheckIP(String ipaddress)
        {
            string result = ipaddress;
            if (!result.Contains("/"))
            {
                if (result.Contains(@"."))
                {
                    result = ipaddress + @"/32";
                }
                else if (result.Contains(":"))
                {
                    result = ipaddress + @"/128";
                }
            }
            return result;
        }



        /// <summary>
        /// The invite code is the encrypted "username&amp;password" pair built by
        /// GenerateInviteCode. When it does not decrypt to any text, the caller is told that
        /// external login is required instead of being authenticated.
        /// </summary>
        public UserAuth AuthenticateUserWithInviteCode(string ip, string inviteCode, bool? twoFactorWasCorrect = null)
        {
            _taskManager.Value.StartTask("USER", "AUTHENTICATE_WITH_INVITE_CODE");

            try
            {
                string credentials = CryptoUtils.Decrypt(inviteCode, _systemController);
                if (string.IsNullOrEmpty(credentials))
                {
                    _taskManager.Value.WriteWarning("User credentials not found");
                    return new UserAuth() { AuthResult = BusinessErrorCodes.ERROR_USER_EXTERNAL_LOGIN_REQUIRED };
                }

                // Only the first two '&'-separated parts are read. A third part, such as the
                // "peerreset" marker that GeneratePeerResetUrl appends, is ignored here.
                string[] parsedCredentials = credentials.Split('&');
                int validationResult = AuthenticateUser(parsedCredentials[0], parsedCredentials[1], ip, twoFactorWasCorrect);

                // The decrypted credentials are returned with the result code whether or not
                // authentication succeeded, so the caller can reuse them for the next step.
                UserAuth userAuth = new UserAuth { AuthResult = validationResult, Username = parsedCredentials[0], Password = parsedCredentials[1] };

                return userAuth;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public UserInfo GetUserByUsernamePassword(string username, string password, string ip)
        {
            try
            {
                UserInfoInternal user = GetUserInternally(username);

                if (user == null)
                {
                    _taskManager.Value.WriteWarning("Account not found");
                    return null;
                }

                if (string.IsNullOrEmpty(user.Password))
                {
                    return new UserInfo(user) { PasswordHash = user.Password };
                }

                return !CryptoUtils.VerifyPassword(password, user, _memoryCache.Value) ? null : new UserInfo(user) { PasswordHash = user.Password };
            }
            catch (Exception ex)
            {
                // No task is opened on the successful path. A task is opened here only to record
                // the failure with the username and IP before the exception is rethrown.
                _taskManager.Value.StartTask("USER", "GET_BY_USERNAME_PASSWORD", username);
                _taskManager.Value.WriteParameter("IP", ip);
                _taskManager.Value.WriteError(ex);
                _taskManager.Value.CompleteTask();

                throw;
            }
        }

        //Get possibility from user's groupe options
        public bool IsExternalLoginMfaEnabled(int userId)
        {
            // External MFA counts only when policy part 21 allows the Microsoft MFA override for
            // this user. Without it the method returns false before any lookup.
            if (!GetOverideSMSTwoFormIfUserHasMicrosoftMFA(userId))
            {
                return false;
            }

            // The Active Directory identity linked to the user is what is passed to the Microsoft
            // Online MFA check. No linked identity means false.
            var userMail = GetExternalLoginIdentity(ExternalLoginType.ActiveDirectory, userId);
            return userMail != null && _microsoftOnlineServicesController.Value.IsMfaEnabled(userMail);
        }

        /// <summary>
        /// Returns the public UserInfo projection, without a password hash, or null with a warning
        /// when the name is unknown.
        /// </summary>
        public UserInfo GetUserByUsername(string username, string ip)
        {
            _taskManager.Value.StartTask("USER", "GET_BY_USERNAME", username);
            _taskManager.Value.WriteParameter("IP", ip);

            try
            {
                UserInfoInternal user = GetUserInternally(username);

                if (user == null)
                {
                    _taskManager.Value.WriteWarning("Account not found");
                    return null;
                }
                return new UserInfo(user);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public bool IsFirstInstall(string ip)
        {
            _taskManager.Value.StartTask("USER", "CHECK_FIRST_INSTALL");
            _taskManager.Value.WriteParameter("IP", ip);

            try
            {
                return _dataProvider.Value.CheckFirstInstall();

            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public void ChangeUserTwoFactorToken(int userId, string twoFactorToken)
        {
            UserInfo user = GetUserInternally(userId);
            _taskManager.Value.StartTask("USER", "CHANGE_TWO_FACTOR_TOKEN", user.Username, user.UserId);

            try
            {
                // A null or empty token clears the stored value. Otherwise only a hash of the
                // token is stored, which VerifyUserTwoFactorToken later compares with
                // CryptoUtils.VerifyCode.
                string tokenHash = string.IsNullOrEmpty(twoFactorToken) ? null : CryptoUtils.CreateCodeHash(twoFactorToken);
                _dataProvider.Value.ChangeUserTwoFactorToken(userId, tokenHash);
                return;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Compares the supplied code with the stored hash for the named user. The password and IP
        /// arguments are used only for the task record.
        /// </summary>
        public bool VerifyUserTwoFactorToken(string username, string password, string ip, string twoFactorToken)
        {
            _taskManager.Value.StartTask("USER", "GET_BY_USERNAME_PASSWORD", username);
            _taskManager.Value.WriteParameter("IP", ip);

            try
            {
                UserInfoInternal user = GetUserInternally(username);

                if (user == null)
                {
                    _taskManager.Value.WriteWarning("Account not found");
                    return false;
                }

                return CryptoUtils.VerifyCode(twoFactorToken, user.TwoFactorToken);

            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public void SendPeerTwoFactorEmail(UserInfo user, string code)
        {
            _taskManager.Value.StartTask("USER", "SEND_PEER_TWO_FACTOR_LETTER", user.UserName);
            try
            {
                _taskManager.Value.Write("Owner ID : " + user.OwnerId);
                _taskManager.Value.Write("User : " + user.UserName);
                // Delegates to the overload with the same user as both the settings owner and the
                // recipient, so the template comes from that user's own settings.
                SendPeerTwoFactorEmail(settingUserId: user.UserId, templateUser: user, code: code);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// settingUserId chooses whose mail template, CSS and model settings are used, while
        /// templateUser supplies the recipient address and the HTML-or-text choice. This lets one
        /// account's branding be applied to another user's message.
        /// </summary>
        public void SendPeerTwoFactorEmail(int settingUserId, UserInfo templateUser, string code)
        {
            PeerTwoFactorCodeLetter model = PeerTwoFactorCodeLetterExtension.GetModel(settingUserId, templateUser, code, this);
            MailTemplateItem mailTemplateItem = GetMailTemplate(settingUserId, MailTemplateName.PeerTwoFactorCodeLetter);
            string fromEmail = mailTemplateItem.From;
            string subject = mailTemplateItem.Subject;
            bool isHtml = templateUser.HtmlMail;
            string body = isHtml ? mailTemplateItem.HtmlBody : mailTemplateItem.TextBody;
            MailPriority priority = mailTemplateItem.Priority;
            string cc = mailTemplateItem.CC;

            var hashtable = model.GetTemplateHashtable(this, _organizationController.Value);
            // Provider title and logo are added after the model fills the hashtable, so those two
            // keys come from templateUser rather than from the model.
            hashtable.AddProviderTitle(templateUser.Id);
            hashtable.AddLogoUrl(templateUser.Id);

            body = _packageController.Value.EvaluateTemplate(body, hashtable);

            _taskManager.Value.Write("MailTo : " + templateUser.Email);
            // The CSS comes from the settings user, so the message carries the same styling as the
            // template it was built from.
            _mailHelper.Value.SendMessage(fromEmail, templateUser.Email, cc, subject, body, GetUserGlobalMailCSSSettings(settingUserId), priority, isHtml);
        }

        public void SendPeerTwoFactorCodeSms(UserInfo user, string code)
        {
            _taskManager.Value.StartTask("USER", "SEND_PEER_TWO_FACTOR_CODE");
            try
            {
                _taskManager.Value.Write("User ID : " + user.UserId);
                _taskManager.Value.Write("User Name : " + user.UserName);
                SendPeerTwoFactorCodeSms(settingUserId: user.UserId, templateUser: user, code: code);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public void SendPeerTwoFactorCodeSms(int settingUserId, UserInfo templateUser, string code)
        {
            // The SMS goes to the user's secondary phone. A user without one fails before any
            // template work is done.
            var smsTo = templateUser.SecondaryPhone;
            if (string.IsNullOrEmpty(smsTo))
            {
                throw new Exception("User's mobile phone is empty");
            }

            _taskManager.Value.Write("SmsTo : " + smsTo);

            MailTemplateItem template = GetMailTemplate(settingUserId, MailTemplateName.PeerTwoFactorCodeLetter);
            PeerTwoFactorCodeLetter model = PeerTwoFactorCodeLetterExtension.GetModel(settingUserId, templateUser, code, this);

            // A TwoFactorCodeSmsBody value in the model's settings takes precedence over the
            // template's SmsBody. The template is used only when that value is blank or
            // whitespace.
            var smsBody = model.Settings["TwoFactorCodeSmsBody"];
            if (string.IsNullOrWhiteSpace(smsBody))
            {
                smsBody = template.SmsBody;
            }

            var hashtable = model.GetTemplateHashtable(this, _organizationController.Value);
            hashtable.AddProviderTitle(settingUserId);
            hashtable.AddLogoUrl(settingUserId);
            smsBody = _packageController.Value.EvaluateTemplate(smsBody, hashtable);

            // The user's country is passed along with the number to the organization controller's
            // SendSms.
            MessageResource message = _organizationController.Value.SendSms(smsTo, smsBody, templateUser.Country);

            // Failed and Undelivered statuses become exceptions, carrying Twilio's message when it
            // has one, or else the status and error code. Any other status is logged as success.
            if (message.Status == MessageResource.StatusEnum.Failed || message.Status == MessageResource.StatusEnum.Undelivered)
            {
                if (!string.IsNullOrEmpty(message.ErrorMessage))
                {
                    throw new Exception(message.ErrorMessage);
                }
                throw new Exception("Unknown exception from Twilio.Rest.Api.V2010.Account.MessageResource.Create." + $" Status - {message.Status}." + $" ErrorCode - {message.ErrorCode}.");
            }

            _taskManager.Value.Write($"Twilio status : {message.Status}");
            _taskManager.Value.Write("Twilio sid : " + message.Sid);
        }

        public void SendPeerPasswordExpirationEmail(UserInfo user, int passwordAge)
        {
            _taskManager.Value.StartTask("ORGANIZATION", "SEND_PEER_PASSWORD_EXPIRATION_LETTER", user.UserName);

            // A missing PasswordChanged value is replaced by the current UTC time when the model
            // is built.
            var changeDate = user.PasswordChanged ?? DateTime.UtcNow;
            var accountSettings = _systemController.Value.GetSystemSettings("AccountSettings");
            var talleRexLoginUrl = accountSettings?["AccountResetPasswordLink"];

            PeerPasswordExpirationLetter model = PeerPasswordExpirationLetterExtension.GetModel(user, changeDate, passwordAge, talleRexLoginUrl, this);
            MailTemplateItem template = GetMailTemplate(user.Id, MailTemplateName.PeerPasswordExpirationLetter);
            try
            {
                string fromAddress = template.From;
                string subject = template.Subject;
                bool isHtml = user.HtmlMail;
                string body = isHtml ? template.HtmlBody : template.TextBody;
                string cc = template.CC;
                int daysAfterNotify = template.NoitificationDays;
                MailPriority priority = template.Priority;

                // When the template sets notification days, sending waits until the password is
                // that old. With a 90-day age, a 14-day policy lead and 7 template days, the
                // threshold is 90 minus 7, which is 83 days after the change. When the policy does
                // not allow notification, the threshold is -1 and the mail is sent.
                if (daysAfterNotify > 0)
                {
                    int daysAfterWhichNotify = GetDaysAfterWhichNotify(user.UserId, daysAfterNotify);
                    if (user.PasswordChanged.Value.AddDays(daysAfterWhichNotify) > DateTime.Now)
                    {
                        _taskManager.Value.Write("Mail Template Notification Days says do not send notification");
                        return;
                    }
                }

                TemplateHashtable hashtable = model.GetTemplateHashtable(this, _organizationController.Value);
                hashtable.AddProviderTitle(user.Id);
                hashtable.AddLogoUrl(user.Id);
                body = _packageController.Value.EvaluateTemplate(body, hashtable);

                _taskManager.Value.Write("Owner ID : " + user.OwnerId);
                _taskManager.Value.Write("User : " + user.UserName);
                _taskManager.Value.Write("MailTo : " + user.Email);

                // The email check comes after the template is evaluated, so a user without an
                // address still gets the template work done before the warning.
                if (string.IsNullOrEmpty(user.Email))
                {
                    _taskManager.Value.WriteWarning("WARNING: User do not have Email");
                    return;
                }

                _mailHelper.Value.SendMessage(fromAddress, user.Email, cc, subject, body, GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml);

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed here, so one failing recipient does not stop a
                // caller that loops over many users.
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public void SendPeerPasswordChangedEmail(UserInfo user)
        {
            _taskManager.Value.StartTask("ORGANIZATION", "SEND_PEER_PASSWORD_CHANGED_LETTER", user.UserName);
            try
            {
                PeerPasswordChangedLetter model = PeerPasswordChangedLetterExtension.GetModel(user, this);

                TemplateHashtable hastable = model.GetTemplateHashtable(this, _organizationController.Value);

                MailTemplateItem template = GetMailTemplate(user.Id, MailTemplateName.PeerPasswordChangedLetter);

                string fromAddress = template.From;
                string subject = template.Subject;
                // Whether the message is HTML follows the model's Owner, not the user argument
                // itself.
                bool isHtml = model.Owner.HtmlMail;
                string body = isHtml ? template.HtmlBody : template.TextBody;
                string cc = template.CC;
                MailPriority priority = template.Priority;

                hastable.AddProviderTitle(user.Id);
                hastable.AddLogoUrl(user.Id);
                body = _packageController.Value.EvaluateTemplate(body, hastable);

                _taskManager.Value.Write("Owner ID : " + user.OwnerId);
                _taskManager.Value.Write("User : " + user.UserName);
                _taskManager.Value.Write("MailTo : " + user.Email);

                _mailHelper.Value.SendMessage(fromAddress, user.Email, cc, subject, body, GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public void SendLoginFailEmailNotification(string login, string ip)
        {
            _taskManager.Value.StartTask("User", "SendLoginFailEmailNotification", login);
            _taskManager.Value.WriteParameter("IP", ip);
            try
            {
                // The model is null when the login matches no user. In that case only a warning is
                // written and nothing is sent.
                var model = WebDevLoginMessageExtension.GetModel(login, ip, this, _serverController, _dataProvider);

                if (model == null)
                {
                    _taskManager.Value.WriteWarning("User not found: " + login + ".");
                    return;
                }

                MailTemplateItem template = GetMailTemplate(model.User.UserId, MailTemplateName.WebDevLoginFailMessage);
                TemplateHashtable hashtable = model.GetTemplateHashtable(this, _organizationController.Value);

                // The whois data gathered by the model for the IP is recorded on the task
                // alongside the message.
                _taskManager.Value.WriteParameter("Whois", model.Whois);

                var htmlBodyBase = template.HtmlBody;
                var subjectBase = template.Subject;
                var from = template.From;
                var cc = template.CC;

                var htmlBody = _packageController.Value.EvaluateTemplate(htmlBodyBase, hashtable);
                var subject = _packageController.Value.EvaluateTemplate(subjectBase, hashtable);

                var css = GetUserGlobalMailCSSSettings(model.User.Id);


                // The message is always sent as HTML, using the template's HtmlBody; the text body
                // is never used for this notice.
                _mailHelper.Value.SendMessage(from, model.User.Email, cc, subject, htmlBody, css, template.Priority, true);
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a mail problem does not surface to the
                // login code that called this.
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public void SendLoginSuccessEmailNotification(string login, string ip)
        {
            _taskManager.Value.StartTask("User", "SendLoginSuccessEmailNotification", login);
            _taskManager.Value.WriteParameter("IP", ip);

            try
            {
                var model = WebDevLoginMessageExtension.GetModel(login, ip, this, _serverController, _dataProvider);

                if (model == null)
                {
                    _taskManager.Value.WriteWarning("User not found: " + login + ".");
                    return;
                }

                MailTemplateItem template = GetMailTemplate(model.User.UserId, MailTemplateName.WebDevLoginSuccessMessage);
                TemplateHashtable hashtable = model.GetTemplateHashtable(this, _organizationController.Value);

                _taskManager.Value.WriteParameter("Whois", model.Whois);

                var enabled = template.Enable;

                var teplateSmsBodyBase = template.HtmlBody;
                var teplateSubjectBase = template.Subject;
                var from = template.From;
                var cc = template.CC;

                // The disabled check comes after the model and hashtable are built, so a disabled
                // template still costs a whois lookup but sends nothing.
                if (!enabled)
                {
                    _taskManager.Value.Write("Mail Template is disabled");
                    return;
                }

                var smsBody = _packageController.Value.EvaluateTemplate(teplateSmsBodyBase, hashtable);
                var subject = _packageController.Value.EvaluateTemplate(teplateSubjectBase, hashtable);
                var css = GetUserGlobalMailCSSSettings(model.User.Id);


                _mailHelper.Value.SendMessage(from, model.User.Email, cc, subject, smsBody, css, template.Priority, true);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public void SendManyUsernamesLoginFailEmailNotification(string[] loginNames, string ip)
        {
            _taskManager.Value.StartTask("User", "SendLoginSuccessEmailNotification");
            _taskManager.Value.WriteParameter("IP", ip);

            try
            {
                // The template is taken from account systemPackageId, because this notice covers
                // several login names rather than one user.
                MailTemplateItem template = GetMailTemplate(systemPackageId, MailTemplateName.ManyUsernamesLoginFailMessage);

                var model = ManyUsernamesLoginMessageExtension.GetModel(loginNames, ip, this, _serverController, _dataProvider);

                TemplateHashtable hashtable = model.GetTemplateHashtable(this, _organizationController.Value);

                var enabled = template.Enable;
                var templateBodyBase = template.HtmlBody;
                var teplateSubjectBase = template.Subject;
                var from = template.From;
                var cc = template.CC;

                if (!enabled)
                {
                    _taskManager.Value.Write("Mail Template is disabled");
                    return;
                }

                var smsBody = _packageController.Value.EvaluateTemplate(templateBodyBase, hashtable);
                var subject = _packageController.Value.EvaluateTemplate(teplateSubjectBase, hashtable);
                var css = GetUserGlobalMailCSSSettings(model.User.Id);


                // The recipient and CSS come from the model's User, which the model builder picks
                // from the given names.
                _mailHelper.Value.SendMessage(from, model.User.Email, cc, subject, smsBody, css, template.Priority, true);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Policy part 13 in days, with 0 when the part is absent.
        /// </summary>
        public int GetPasswordAge(int userId)
        {
            var parts = GetCynedexPolicyParts(userId);
            return Utils.GetPartsValueSafe(parts, 13, 0);
        }

        /// <summary>
        /// Returns how many days after a password change the expiry notice becomes due, or -1 when
        /// the policy disables notices or lacks an age or lead time. With a 90-day age and a 14-day
        /// lead the result is 76; a template value of 7 replaces the lead and gives 83; Math.Max
        /// keeps a lead longer than the age at 0.
        /// </summary>
        public int GetDaysAfterWhichNotify(int userId, int mailTemplateNotificationDays = -1)
        {
            //default value if error
            int result = -1;

            string[] p = GetCynedexPolicyParts(userId);
            var allow = Utils.GetPartsValueSafe(p, 14, false);
            var daysBeforeExpiration = Utils.GetPartsValueSafe(p, 15, 0);
            var maxPasswordAge = Utils.GetPartsValueSafe(p, 13, 0);


            if (allow && maxPasswordAge > 0 && daysBeforeExpiration > 0)
            {

                if (mailTemplateNotificationDays == -1)
                {
                    result = Math.Max(maxPasswordAge - daysBeforeExpiration, 0);
                }
                else
                {
                    result = Math.Max(maxPasswordAge - mailTemplateNotificationDays, 0);
                }
                return result;
            }
            return result;
        }

        /// <summary>
        /// Returns the full password age when expiry notices are enabled and fully configured,
        /// otherwise -1. This is the day past which the notice window has closed.
        /// </summary>
        public int GetDaysAfterWhichDoNotNotify(int userId)
        {
            //default value  
            int result = -1;

            string[] p = GetCynedexPolicyParts(userId);
            var allow = Utils.GetPartsValueSafe(p, 14, false);
            var daysBeforeExpiration = Utils.GetPartsValueSafe(p, 15, 0);
            var maxPasswordAge = Utils.GetPartsValueSafe(p, 13, 0);

            if (allow && maxPasswordAge > 0 && daysBeforeExpiration > 0)
            {
                result = maxPasswordAge;
            }


            return result;
        }

        /// <summary>
        /// Policy part 8; -1 means no history is kept, and callers treat values of 0 or less the
        /// same way.
        /// </summary>
        public int GetPasswordHistoryCount(int userId)
        {
            var parts = GetCynedexPolicyParts(userId);
            return Utils.GetPartsValueSafe(parts, 8, -1);
        }

        /// <summary>
        /// Policy part 18, read by CheckUserRestoreCode as minutes, falling back to the
        /// organization default.
        /// </summary>
        public int GetResetCodeLifeSpan(int userId)
        {
            var parts = GetCynedexPolicyParts(userId);
            return Utils.GetPartsValueSafe(parts, 18, OrganizationDefaultPasswordSettings.ResetCodeLifeSpan);
        }

        /// <summary>
        /// Policy part 21, with the organization default when the part is missing.
        /// </summary>
        public bool GetOverideSMSTwoFormIfUserHasMicrosoftMFA(int userId)
        {
            var parts = GetCynedexPolicyParts(userId);
            return Utils.GetPartsValueSafe(parts, 21, OrganizationDefaultPasswordSettings.OverideSMSTwoFormIfUserHasMicrosoftMFA);
        }

        /// <summary>
        /// Reads the policy with the user as their own acting id, so the result does not depend on
        /// the current caller. When no policy string exists the result is null and a warning is
        /// logged; callers pass it straight to GetPartsValueSafe.
        /// </summary>
        private string[] GetCynedexPolicyParts(int userId)
        {
            var settings = GetUserSettings(userId, userId, UserSettings.CYNEDEX_POLICY);
            var passwordPolicy = settings?[UserSettings.PASSWORD_POLICY];
            var result = passwordPolicy?.Split(';');

            if (result == null)
            {
                _taskManager.Value.WriteWarning($"ERROR. TalleRexPolicy is null for user {userId}");
            }

            return result;
        }

        public UserInfoInternal GetUserByUsernameInternally(string username)
        {
            // Looks the user up by name without any acting user. GetUser(IDataReader) decrypts the
            // stored secrets.
            return GetUser(_dataProvider.Value.GetUserByUsernameInternally(username));
        }

        public UserInfoInternal GetUserInternally(int userId)
        {
            return GetUser(_dataProvider.Value.GetUserByIdInternally(userId));
        }


        public UserInfoInternal GetUserInternally(string username)
        {
            return GetUser(_dataProvider.Value.GetUserByUsernameInternally(username));
        }

        public UserInfoInternal GetUser(int userId)
        {
            // Passes the current caller's id as the acting id, so the data provider may apply the
            // caller's access to the requested user.
            return GetUser(_dataProvider.Value.GetUserById(_securityContext.Value.User.UserId, userId));
        }

        public UserInfoInternal GetCurrentLoggedPeer()
        {
            // The current caller looks up their own row, which gives peers their full internal
            // record.
            return GetUser(_dataProvider.Value.GetUserById(_securityContext.Value.User.UserId, _securityContext.Value.User.UserId));
        }

        public UserInfoInternal GetUser(string username)
        {
            return GetUser(_dataProvider.Value.GetUserByUsername(_securityContext.Value.User.UserId, username));
        }

        /// <summary>
        /// The thread principal is switched to account systemPackageId before the key is checked.
        /// Lookups by email are allowed only when the key equals the BOT_POLICY API key stored for
        /// that account; a null or empty key throws.
        /// </summary>
        public UserInfoInternal GetUserByEmail(string email, string apiKey)
        {
            _securityContext.Value.SetThreadPrincipal(systemPackageId, true);

            if (string.IsNullOrEmpty(apiKey))
            {
                throw new Exception("Api Key is null");
            }

            var userBotSettings = GetUserSettings(systemPackageId, systemPackageId, UserSettings.BOT_POLICY);
            if (userBotSettings?[UserSettings.BOT_POLICY_API_KEY] == apiKey)
            {
                return GetUser(_dataProvider.Value.GetUserByEmail(_securityContext.Value.User.UserId, email));
            }

            throw new Exception("There is no settings with the specified Api Key");
        }

        /// <summary>
        /// Maps the current row to a user. Rows without a salt hold a reversibly encrypted
        /// password, which is decrypted here; salted rows hold a hash that is left as is for
        /// CryptoUtils.VerifyPassword. The ScreenConnect password is decrypted for every row.
        /// </summary>
        public UserInfoInternal GetUser(IDataReader reader)
        {
            UserInfoInternal user = ObjectUtils.FillObjectFromDataReader<UserInfoInternal>(reader);
            if (user != null)
            {
                if (string.IsNullOrEmpty(user.Salt))
                {
                    user.Password = CryptoUtils.Decrypt(user.Password, _systemController);
                }

                user.ScreenConnectPassword = CryptoUtils.Decrypt(user.ScreenConnectPassword, _systemController);
            }

            return user;
        }

        public List<UserInfo> GetUserParents(int userId)
        {
            DataSet res = _dataProvider.Value.GetUserParents(_securityContext.Value.User.UserId, userId);

            var parents = new List<UserInfo>();
            ObjectUtils.FillCollectionFromDataSet(parents, res);

            return parents;
        }

        public List<UserInfo> GetUsers(int userId, bool recursive, bool includePeers = false)
        {
            // recursive includes all descendants rather than direct children only; includePeers
            // adds peer accounts. ChangeUserStatus relies on the recursive form to reach every
            // sub-account.
            DataSet res = _dataProvider.Value.GetUsers(_securityContext.Value.User.UserId, userId, recursive, includePeers);

            List<UserInfo> users = new List<UserInfo>();
            ObjectUtils.FillCollectionFromDataSet(users, res);

            return users;
        }

        public DataSet GetUsersPaged(int userId,
            string filterColumn, string filterValue, int statusId, int roleId, string sortColumn,
            int startRow, int maximumRows)
        {
            // Same query as GetUsersPagedRecursive except for the final flag, which limits results
            // to direct children.
            return _dataProvider.Value.GetUsersPaged(_securityContext.Value.User.UserId, userId, filterColumn, filterValue, statusId, roleId, sortColumn, startRow, maximumRows, false);
        }

        public DataSet GetUsersPagedRecursive(int userId,
            string filterColumn, string filterValue, int statusId, int roleId, string sortColumn,
            int startRow, int maximumRows)
        {
            return _dataProvider.Value.GetUsersPaged(_securityContext.Value.User.UserId, userId, filterColumn, filterValue, statusId, roleId, sortColumn, startRow, maximumRows, true);
        }

        public DataSet GetUsersSummary(int userId)
        {
            return _dataProvider.Value.GetUsersSummary(_securityContext.Value.User.UserId, userId);
        }

        public DataSet GetUserDomainsPaged(int userId,
            string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows)
        {
            return _dataProvider.Value.GetUserDomainsPaged(_securityContext.Value.User.UserId, userId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        public List<UserInfo> GetUserPeers(int userId)
        {
            // Maps the raw DataSet from GetRawUserPeers into UserInfo objects.
            return ObjectUtils.CreateListFromDataSet<UserInfo>(GetRawUserPeers(userId));
        }

        public UserPeerLocationsInfo GetUserPeerLocations(int userId)
        {
            return _dataProvider.Value.SelectUserPeerLocations(userId);
        }

        public DataSet GetRawUserPeers(int userId)
        {
            return _dataProvider.Value.GetUserPeers(_securityContext.Value.User.UserId, userId);
        }

        public DataSet GetRawUsers(int ownerId, bool recursive, bool includePeers = false)
        {
            return _dataProvider.Value.GetUsers(_securityContext.Value.User.UserId, ownerId, recursive, includePeers);
        }

        public DataSet GetResellers()
        {
            return _dataProvider.Value.GetResellers();
        }

        /// <summary>
        /// Returns the new user id, or a negative business code. The username is validated and
        /// checked for duplicates before any task is opened, so those early rejections leave no
        /// task record. The new id is written back onto the task so background follow-ups can read
        /// it.
        /// </summary>
        public int AddUser(UserInfo user, bool sendLetter, string password, bool isSelfCreatedUser = false,
            string baseApproveUrl = null)
        {

            // Rejects any username containing a backslash, slash, colon, asterisk, question mark,
            // angle bracket, pipe or double quote.
            var illegalSymvolsInUserNameRegex = "[\\\\/:*?<>|\"]+";

            if (string.IsNullOrEmpty(user.Username))
            {
                return BusinessErrorCodes.ERROR_USER_WRONG_USERNAME;
            }

            if (Regex.IsMatch(user.Username, illegalSymvolsInUserNameRegex))
            {
                return BusinessErrorCodes.ERROR_USER_WRONG_USERNAME;
            }

            if (UserExists(user.Username))
            {
                return BusinessErrorCodes.ERROR_USER_DUPLICATE;
            }

            // A caller who is not an administrator cannot create an administrator; the role is
            // silently lowered to User. Self-created accounts skip this step.
            if (!isSelfCreatedUser && !_securityContext.Value.User.IsInRole("Administrator") && user.Role == UserRole.Administrator)
            {
                user.Role = UserRole.User;
            }

            // Plain users never keep ecommerce enabled, whatever the incoming object says.
            if (user.Role == UserRole.User)
            {
                user.EcommerceEnabled = false;
            }

            _taskManager.Value.StartTask("USER", "ADD", user.Username);

            // A base64 photo or thumbnail without a file id is stored as a file first, and the new
            // id is saved with the user. The name is built in data-URI form from the MIME type.
            if (!user.PhotoFileId.HasValue && !user.PhotoImageBase64.IsNullOrEmpty())
            {
                user.PhotoFileId = _ecommerceController.Value.AddFile(new BrilalinFileInfo()
                {
                    Base64 = user.PhotoImageBase64,
                    Name = "data:" + user.PhotoImageMimeType + ";base64"
                });
            }

            if (!user.ThumbnailFileId.HasValue && !user.ThumbnailPhotoBase64.IsNullOrEmpty())
            {
                user.ThumbnailFileId = _ecommerceController.Value.AddFile(new BrilalinFileInfo()
                {
                    Base64 = user.ThumbnailPhotoBase64,
                    Name = "data:" + user.ThumbnailPhotoMimeType + ";base64"
                });
            }

            try
            {
                // A null password gets a random 25-character one from GeneratePassword, so the
                // account is never stored without a credential.
                password = password ?? GeneratePassword();

                // Only the salted hash and salt are stored; the hash length comes from system
                // settings.
                UserPassword userPassword = CryptoUtils.CreatePasswordHash(password, _systemController.Value.GetPasswordHashLength());
                string screenConnectPassword = CryptoUtils.Encrypt(user.ScreenConnectPassword, _systemController);


                int ret = _dataProvider.Value.AddUser(_securityContext.Value.User.UserId,
                    user.OwnerId, user.RoleId, user.StatusId,
                    user.SubscriberNumber, user.LoginStatusId, user.IsPeer,
                    user.PeerRoleId, user.Comments, user.Username.Trim(),
                    userPassword.PasswordHash, userPassword.Salt,
                    user.FirstName, user.LastName, user.Email, user.SecondaryEmail, user.Address,
                    user.City, user.Country, user.State, user.Zip,
                    user.PrimaryPhone, user.SecondaryPhone, user.Fax, user.HtmlMail, user.CompanyName,
                    user.EcommerceEnabled, user.ScreenConnectUserName, screenConnectPassword,
                    user.PhotoFileId, user.ThumbnailFileId, user.RequireExternalLogin, isSelfCreatedUser);

                // The data layer also reports a duplicate name as -1, which covers a name added
                // between UserExists and the insert.
                if (ret == -1) // duplicate account a username
                {
                    _taskManager.Value.WriteWarning("Account with such username already exists");
                    return BusinessErrorCodes.ERROR_USER_DUPLICATE;
                }

                // AddUser in the data provider takes no two-factor provider, so a self-created
                // user that chose one is saved again through UpdateUser with the new id.
                if (isSelfCreatedUser && !string.IsNullOrEmpty(user.TwoFactorProvider))
                {
                    user.UserId = ret;
                    UpdateUser(user);
                }

                // The first password enters the history only under an enforced policy with a
                // positive history count, so it is rejected later if reused.
                if (user.HasEnforcedPolicy)
                {
                    var passwordHistoryCount = GetPasswordHistoryCount(ret);
                    if (passwordHistoryCount > 0)
                    {
                        _dataProvider.Value.AddUserPasswordToHistory(_securityContext.Value.User.UserId, ret, passwordHistoryCount, userPassword.PasswordHash, userPassword.Salt);
                    }
                }

                // SendLetter, SelfCreatedUser and BaseApproveUrl are stored on the top task for
                // whatever processes the task afterwards; this method sends no letter itself.
                BackgroundTask topTask = _taskManager.Value.TopTask;
                topTask.ItemId = ret;
                topTask.UpdateParamValue("SendLetter", sendLetter);
                topTask.UpdateParamValue("SelfCreatedUser", isSelfCreatedUser);
                topTask.UpdateParamValue("BaseApproveUrl", baseApproveUrl ?? "");
                _taskController.Value.UpdateTaskWithParams(topTask);

                return ret;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public void RemoveNeedApprovingForUser(int userId)
        {
            _dataProvider.Value.RemoveNeedApprovingForUser(userId);
        }

        /// <summary>
        /// The password argument is not read; the peer gets a random password that only ever
        /// appears inside the invite code. A zero or negative AddUser result is returned without
        /// creating an invitation.
        /// </summary>
        public int AddUserPeer(UserInfo user, bool sendLetter, string password, string baseUrl)
        {
            try
            {
                string peerPassword = GeneratePassword();

                int result = AddUser(user, sendLetter, peerPassword);
                if (result <= 0)
                {
                    return result;
                }

                string inviteCode = GenerateInviteCode(user.Username, peerPassword);
                string inviteUrl = baseUrl + HttpUtility.UrlEncode(inviteCode);
                // Policy part 20 is the invitation lifetime in hours, defaulting to 0 here, while
                // InviteUserOrPeer defaults to 24.
                int peerInvitationLifetime = Utils.GetPartsValueSafe(GetCynedexPolicyParts(result), 20, 0);
                DateTime createdDate = DateTime.UtcNow;
                DateTime expDate = DateTime.UtcNow.AddHours(peerInvitationLifetime);

                // Both dates are cut to midnight before storing. With a 48-hour lifetime the
                // expiry is the calendar day two days ahead; PeerInvitationIsExpired compares with
                // today's UTC date, so the code stays valid through that whole day.
                AddPeerInvitation(result, inviteCode, createdDate.Date, expDate.Date);
                SendPeerInvitationLetter(user, result, peerPassword, inviteUrl);

                return result;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Produces the encrypted "username&amp;password" string that
        /// AuthenticateUserWithInviteCode splits back apart.
        /// </summary>
        private string GenerateInviteCode(string username, string password)
        {
            return CryptoUtils.Encrypt(username + "&" + password, _systemController);
        }

        /// <summary>
        /// Builds a 25-character password from a 64-symbol alphabet using cryptographic random
        /// bytes.
        /// </summary>
        public string GeneratePassword()
        {
            string result = "";
            string symbols = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!=";
            char[] password = new char[25];
            byte[] randomBytes = new byte[password.Length];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(randomBytes);
            }
            for (int i = 0; i < password.Length; i++)
            {
                // Each byte is reduced modulo 64. Because 256 is exactly four times 64, every
                // symbol is equally likely; a byte of 200, for example, picks index 8, the letter
                // I.
                password[i] = symbols[randomBytes[i] % symbols.Length];
            }
            result = new string(password);
            return result;
        }

        private void SendPeerInvitationLetter(UserInfo user, int userId, string password, string inviteUrl)
        {
            _taskManager.Value.StartTask("USER", "SEND_PEER_INVITATION_LETTER", user.UserName);

            try
            {
                var model = PeerInvitationLetterExtension.GetModel(user, inviteUrl, password, this);

                if (model == null)
                {
                    _taskManager.Value.WriteWarning("Account not found");
                    return;
                }

                // The temporary-password flag is set before the mail goes out. AuthenticateUser
                // and PeerInvitationIsExpired read this flag to treat the peer as still invited.
                UpdatePeerPasswordSetting(userId, "true");

                PrepareAndSendPeerInvitationEmail(model, userId);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public void AddUserVLan(int userId, UserVlan vLan)
        {
            // Loads the user through the caller's security context, so a user the caller cannot
            // see is reported as not found.
            var user = GetUser(userId);

            if (user == null)
            {
                throw new ApplicationException($"User with UserID={userId} not found");
            }

            // Adds one VLan element with VLanID and Comment attributes under VLans, then saves the
            // whole XML back through UpdateUser, which goes through the same role and ecommerce
            // rules as any other update.
            XDocument doc = XDocument.Parse(user.AdditionalParams ?? userAdditionalParamsTemplate);
            doc.Root.Element("VLans").Add(new XElement("VLan",
                new XAttribute("VLanID", vLan.VLanID),
                new XAttribute("Comment", vLan.Comment)));

            // save settings
            user.AdditionalParams = doc.ToString();
            UpdateUser(user);

        }

        public void DeleteUserVLan(int userId, ushort vLanId)
        {

            var user = GetUser(userId);

            if (user == null)
            {
                throw new ApplicationException($"User with UserID={userId} not found");
            }

            // Every VLan element whose VLanID equals the argument is removed, then the XML is
            // saved back through UpdateUser.
            XDocument doc = XDocument.Parse(user.AdditionalParams ?? userAdditionalParamsTemplate);
            XElement elemVlans = doc.Root.Element("VLans");
            if (elemVlans != null)
            {
                foreach (XElement elemVLan in elemVlans.Elements("VLan"))
                {
                    if (ushort.Parse(elemVLan.Attribute("VLanID").Value) == vLanId)
                    {
                        elemVLan.Remove();
                    }
                }
            }

            // save settings
            user.AdditionalParams = doc.ToString();
            UpdateUser(user);
        }

        public int UpdateUser(UserInfo user)
        {
            // A null task id lets the task manager create its own task.
            return UpdateUser(null, user);
        }

        /// <summary>
        /// Returns 0 as soon as the background job is queued; the taskId argument is not passed on,
        /// and the outcome of the update is not reported here.
        /// </summary>
        public int UpdateUserAsync(string taskId, UserInfo user)
        {
            _backgroundController.Value.Start<IUserController>(controller => controller.UpdateUser(user));
            return 0;
        }

        /// <summary>
        /// Returns 0 on success or -102 when a reseller with direct child users would be demoted to
        /// a plain user. Setting the Administrator role is refused for non-administrators with an
        /// exception.
        /// </summary>
        public int UpdateUser(string taskId, UserInfo user)
        {
            try
            {
                _taskManager.Value.StartTask(taskId, "USER", "UPDATE", user.Username, user.UserId);

                UserInfo origUser = GetUser(user.UserId);
                int canBeUpdated = 0;

                // The demotion check applies only when the stored role is Reseller, and it looks
                // at direct children only.
                if (origUser.RoleId == (int)UserRole.Reseller)
                {
                    canBeUpdated = user.RoleId;

                    if (canBeUpdated.Equals((int)UserRole.User))
                    {
                        if (GetUsers(origUser.UserId, false).Count > 0)
                        {
                            return -102;
                        }
                    }
                }


                if (!_securityContext.Value.User.IsInRole("Administrator") && user.Role == UserRole.Administrator)
                {
                    throw new Exception("Only Administrators could could set Role = Administrator for user");
                }

                // As in AddUser, a plain user is saved with ecommerce turned off.
                if (user.Role == UserRole.User)
                {
                    user.EcommerceEnabled = false;
                }

                UpdateUserInternal(_securityContext.Value.User.UserId, user);

                return 0;
            }
            catch (ThreadAbortException ex)
            {
                // An aborted thread is logged as user termination and reported as success rather
                // than rethrown.
                _taskManager.Value.WriteError(ex, "The process has been terminated by the user.");
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public int SetUserPeerLocations(UserPeerLocationsInfo info)
        {
            _dataProvider.Value.UpdateUserPeerLocations(info);
            return 0;
        }

        /// <summary>
        /// The ScreenConnect password on the passed object is replaced with its ciphertext before
        /// saving, so the caller's object no longer holds the plain value after this call.
        /// </summary>
        public void UpdateUserInternal(int accessUserId, UserInfo user)
        {
            // encrypt password
            user.ScreenConnectPassword = CryptoUtils.Encrypt(user.ScreenConnectPassword, _systemController);

            _dataProvider.Value.UpdateUser(accessUserId, user.UserId, user.RoleId, user.StatusId,
                user.SubscriberNumber, user.LoginStatusId, user.IsPeer, user.PeerRoleId, user.Comments,
                user.FirstName, user.LastName, user.Email, user.SecondaryEmail, user.Address, user.City, user.Country, user.State, user.Zip,
                user.PrimaryPhone, user.SecondaryPhone, user.Fax, user.HtmlMail, user.CompanyName, user.EcommerceEnabled, user.AdditionalParams, user.TwoFactorProvider,
                user.ScreenConnectUserName, user.ScreenConnectPassword, user.PhotoFileId, user.ThumbnailFileId, user.OwnerId, user.RequireExternalLogin);

            // After the database update, the ecommerce customer profile and the registrar shopper
            // data are refreshed from the saved user.
            _ecommerce.Value.UpdateCustomerProfileIfNecessary(user.UserId);
            _domainRegistrat.Value.UpdateShopperInfoByUserId(user.UserId);
        }


        /// <summary>
        /// Refuses when the user has direct child users. Otherwise the deletion runs as a
        /// background job and Success is returned at once, so a later failure is not seen by the
        /// caller.
        /// </summary>
        public int DeleteUser(int userId, int[] organizationIdsForLeaveO365Users = null, bool deleteSpaceDirectory = true,
        int[] organizationIdsForRemovePartnerRelationship = null)
        {
            if (GetUsers(userId, false).Count > 0)
            {
                return BusinessErrorCodes.ERROR_USER_HAS_SUBORDINATES;
            }

            // A null list of organizations whose Office 365 users are to be kept becomes an empty
            // array before it reaches the worker.
            _backgroundController.Value.Start<IUserController>(controller => controller.DeleteUserAsync(null, userId, organizationIdsForLeaveO365Users ?? new int[0], deleteSpaceDirectory, organizationIdsForRemovePartnerRelationship));

            return OperationResultCodes.Success;
        }

        public int DeleteUserAsync(string taskId, int userId, int[] organizationIdsForLeaveO365Users,
            bool deleteSpaceDirectory, int[] organizationIdsForRemovePartnerRelationship)
        {
            // The worker is given the current caller's id as its thread user, so the deletion
            // keeps the caller's identity.
            new UserAsyncWorker(_apiEnviromentHelper, _securityContext, this, _taskManager, _filesController, _dataProvider, _belnetiaController, _ecommerce, _spaceFoldersManager)
            {
                ThreadUserId = _securityContext.Value.User.UserId,
                UserId = userId,
                TaskId = taskId,
                OrganizationIdsForLeaveO365Users = organizationIdsForLeaveO365Users,
                OrganizationIdsForRemovePartnerRelationship = organizationIdsForRemovePartnerRelationship
            }.DeleteUser(deleteSpaceDirectory, _securityContext, this, _packageController, _serverController, _organizationController, _dataProvider);

            return OperationResultCodes.Success;
        }
        #endregion

        #region user password
        /// <summary>
        /// Returns 0 on success or a reuse code when the new password matches one of the last N
        /// stored passwords under an enforced policy. actorId defaults to the current caller; the
        /// self-service flows pass systemPackageId instead.
        /// </summary>
        public int ChangeUserPassword(int userId, string password, int? actorId = null, bool sendEmail = true)
        {
            UserInfo user = GetUserInternally(userId);

            _taskManager.Value.StartTask("USER", "CHANGE_PASSWORD", user.Username, user.UserId);

            try
            {
                if (!actorId.HasValue)
                {
                    actorId = _securityContext.Value.User.UserId;
                }

                int passwordHistoryCount = 0;
                if (user.HasEnforcedPolicy)
                {
                    passwordHistoryCount = GetPasswordHistoryCount(userId);
                    if (passwordHistoryCount > 0)
                    {
                        var passwordLatestChanges = _dataProvider.Value.GetUserPasswordsHistory(actorId.Value, userId, passwordHistoryCount);
                        // Each history entry has its own salt, so the new password is verified
                        // against every stored hash one by one rather than hashed once and
                        // compared.
                        if (passwordLatestChanges.Any(p => CryptoUtils.VerifyPassword(password, p.Password, p.Salt, _memoryCache.Value)))
                        {
                            return BusinessErrorCodes.ERROR_USER_CHANGE_PASSWORD_SAME_AS_REMEMBERED_PASSWORD;
                        }
                    }
                }

                UserPassword userPassword = CryptoUtils.CreatePasswordHash(password, _systemController.Value.GetPasswordHashLength());
                _dataProvider.Value.ChangeUserPassword(actorId.Value, userId, userPassword.PasswordHash, userPassword.Salt);

                // The new hash is added to the history only when a history is kept, using the same
                // count that bounded the lookup.
                if (user.HasEnforcedPolicy && passwordHistoryCount > 0)
                {
                    _dataProvider.Value.AddUserPasswordToHistory(actorId.Value, userId, passwordHistoryCount, userPassword.PasswordHash, userPassword.Salt);
                }

                // A failed notification mail is logged but does not undo the change or change the
                // result.
                try
                {
                    if (sendEmail)
                    {
                        SendPeerPasswordChangedEmail(user);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.Value.WriteError(ex, "Can not send notification about password changing");
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }


        public int ChangeUserCreatedAndChangedDates(int userId, DateTime? createdDate, DateTime? changedDate, int? actorId = null)
        {
            var user = GetUserInternally(userId);

            _taskManager.Value.StartTask("USER", "CHANGE_CREATED_AND_CHANGED_DATES", user.Username, user.UserId);

            try
            {
                if (!actorId.HasValue)
                {
                    actorId = _securityContext.Value.User.UserId;
                }

                // Either date may be null; what the data provider does with a null value is up to
                // it.
                _dataProvider.Value.ChangeUserCreatedAndChangedDates(actorId.Value, userId, createdDate, changedDate);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public int ChangeUserUsername(int userId, string username, int? actorId = null)
        {
            UserInfoInternal user = GetUserInternally(userId);

            _taskManager.Value.StartTask("USER", "CHANGE_USERNAME", user.Username, user.UserId);

            try
            {
                if (!actorId.HasValue)
                {
                    actorId = _securityContext.Value.User.UserId;
                }

                _dataProvider.Value.ChangeUserUsername(actorId.Value, userId, username);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        #endregion

        #region User status

        public int ChangeUserStatus(int userId, UserStatus status)
        {
            // A null task id lets the task manager start a new task.
            return ChangeUserStatus(null, userId, status);
        }

        /// <summary>
        /// Changes the status of the user, their peers, every descendant account and the peers of
        /// each, then moves all collected packages to the matching package status. Suspension halts
        /// virtual machines first and suspends Microsoft Online subscriptions before the package
        /// change; activation resumes subscriptions after it.
        /// </summary>
        public int ChangeUserStatus(string taskId, int userId, UserStatus status)
        {
            int result = 0;

            UserInfo user = GetUserInternally(userId);
            _taskManager.Value.StartTask(taskId, "USER", "CHANGE_STATUS", user.Username, user.UserId);

            // The user's own packages are collected before any change, and child packages are
            // added in the loop below, so one ChangePackagesStatus call covers the whole tree.
            List<PackageInfo> packageInfos = new List<PackageInfo>();
            packageInfos.AddRange(_packageController.Value.GetPackages(userId));

            try
            {
                // change user status
                result = ChangeUserStatusInternal(userId, status);
                if (result < 0)
                {
                    return result;
                }

                // For each package, up to 1000 virtual machines are listed and forced to Halted.
                // Every failure is swallowed, so a machine that cannot be stopped does not block
                // the suspension.
                if (status == UserStatus.Suspended)
                {
                    foreach (PackageInfo package in packageInfos)
                    {
                        //stop all VM
                        try
                        {
                            VirtualMachineMetaItemsPaged vms =
                                _virtualizationServerController2016.Value.GetVirtualMachines(package.PackageId, "", "", "", 0,
                                    1000);
                            if (vms.Count > 0)
                            {
                                //Stop all
                                foreach (VirtualMachineMetaItem vmItem in vms.Items)
                                {
                                    try
                                    {
                                        _virtualizationServerController2016.Value.ForceChangeVirtualMachineStateExternal(vmItem.ItemID,
                                            VirtualMachineRequestedState.Halted);
                                    }
                                    catch
                                    { }
                                }
                            }
                        }
                        catch
                        { }

                        // A second full pass repeats the halt request for machines that did not
                        // stop on the first pass; its errors are swallowed the same way.
                        try
                        {
                            //Hit all VM once again
                            VirtualMachineMetaItemsPaged vms =
                                _virtualizationServerController2016.Value.GetVirtualMachines(package.PackageId, "", "", "", 0,
                                    1000);
                            if (vms.Count > 0)
                            {
                                //Stop all
                                foreach (VirtualMachineMetaItem vmItem in vms.Items)
                                {
                                    try
                                    {
                                        _virtualizationServerController2016.Value.ForceChangeVirtualMachineStateExternal(vmItem.ItemID,
                                            VirtualMachineRequestedState.Halted);
                                    }
                                    catch
                                    { }
                                }
                            }
                        }
                        catch
                        { }
                    }
                }

                // change user peers
                List<UserInfo> users = GetUserPeers(userId);
                foreach (UserInfo peer in users)
                {
                    // ChangeUserStatusInternal returns OK in every case, so the negative-result
                    // exits in these loops are not reached through it.
                    result = ChangeUserStatusInternal(peer.UserId, status);
                    if (result < 0)
                    {
                        return result;
                    }
                }

                // change child users
                List<UserInfo> childUsers = GetUsers(userId, true);
                // GetUsers with recursive true returns every descendant, so grandchildren are
                // handled here directly rather than through nested calls.
                foreach (UserInfo childUser in childUsers)
                {
                    // get user packages
                    packageInfos.AddRange(
                        _packageController.Value.GetPackages(childUser.UserId));

                    // change user's peers
                    List<UserInfo> childUserPeers = GetUserPeers(childUser.UserId);
                    foreach (UserInfo peer in childUserPeers)
                    {
                        result = ChangeUserStatusInternal(peer.UserId, status);
                        if (result < 0)
                        {
                            return result;
                        }
                    }

                    result = ChangeUserStatusInternal(childUser.UserId, status);
                    if (result < 0)
                    {
                        return result;
                    }
                }

                // Each user status maps to the package status of the same name; Active is kept for
                // any other value.
                PackageStatus packageStatus = PackageStatus.Active;
                switch (status)
                {
                    case UserStatus.Active:
                        packageStatus = PackageStatus.Active;
                        break;
                    case UserStatus.Cancelled:
                        packageStatus = PackageStatus.Cancelled;
                        break;
                    case UserStatus.Pending:
                        packageStatus = PackageStatus.Pending;
                        break;
                    case UserStatus.Suspended:
                        packageStatus = PackageStatus.Suspended;
                        break;
                }

                AzurePolicyParameters azurePolicyParameters = new AzurePolicyParameters(userId, this);

                //Suspend Mos Subscription for Office, OneDrive,Skype
                if (status == UserStatus.Suspended)
                {
                    // Subscriptions are suspended before the packages change state, while
                    // resumption below happens only after the package change succeeds.
                    ChangeMosSubscriptionsStatus(status, azurePolicyParameters, packageInfos);
                }

                // change packages status
                result = _packageController.Value.ChangePackagesStatus(packageInfos, packageStatus, false);
                // A failing package status change stops the method before any subscriptions are
                // resumed.
                if (result < 0)
                {
                    return result;
                }

                //Resume Mos Subscription for Office, OneDrive,Skype
                if (status == UserStatus.Active)
                {
                    ChangeMosSubscriptionsStatus(status, azurePolicyParameters, packageInfos);
                }

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Acts only for direct CSP partners. An error whose message contains the missing
        /// reseller-customer relationship key is logged and ignored; any other error is rethrown.
        /// </summary>
        private void ChangeMosSubscriptionsStatus(UserStatus status, AzurePolicyParameters azurePolicyParameters, List<PackageInfo> packages)
        {
            try
            {
                if (status == UserStatus.Suspended && azurePolicyParameters.PartnerType == CloudSolutionPartnerType.DIRECT_CSP)
                {
                    _microsoftOnlineServicesController.Value.SuspendMicrosoftOnlineSubscriptions(packages);
                }


                if (status == UserStatus.Active && azurePolicyParameters.PartnerType == CloudSolutionPartnerType.DIRECT_CSP)
                {
                    _microsoftOnlineServicesController.Value.ResumeMicrosoftOnlineSubscriptions(packages);
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains(MicrosoftOnlineErrorMessageKeys.
                        RESELLER_BILLING_CUSTOMER_RELATIONSHIP_DOES_NOT_EXIST))
                {
                    _taskManager.Value.WriteError(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Saves through UpdateUser only when the user is visible to the caller and the status
        /// actually differs, so re-applying the same status writes nothing.
        /// </summary>
        private int ChangeUserStatusInternal(int userId, UserStatus status)
        {
            // change user status
            UserInfo user = GetUser(userId);

            if (user != null && user.Status != status)
            {
                user.Status = status;
                UpdateUser(user);
            }

            return BusinessErrorCodes.OK;
        }
        #endregion

        #region User settings

        public UserSettings GetUserSettings(int userId, string settingsName)
        {
            // The current caller is the acting user, so results can differ between callers.
            return GetUserSettings(_securityContext.Value.User.UserId, userId, settingsName);
        }

        public UserSettings GetUserSettingsBehalfOfUser(int userId, string settingsName)
        {
            // Uses the target user as their own acting user, so the caller's identity plays no
            // part.
            return GetUserSettings(userId, userId, settingsName);
        }

        public UserSettings GetUserSettingsNotInherited(int userId, string settingsName)
        {
            return GetUserSettingsWithoutInheritance(userId, settingsName);
        }

        /// <summary>
        /// The data layer can return an ancestor's settings, reported by a UserId different from
        /// the one asked for. Such inherited values are replaced by an empty settings object for
        /// the requested user.
        /// </summary>
        public UserSettings GetUserSettingsWithoutInheritance(int userId, string settingsName)
        {
            var result = GetUserSettings(userId, userId, settingsName);
            if (result.UserId != userId)
            {
                result = new UserSettings()
                {
                    UserId = userId,
                    SettingsName = settingsName
                };
            }
            return result;
        }

        public UserSettings GetSettingsFromOtherUser(int userId, string settingsName)
        {
            return GetUserSettings(userId, userId, settingsName);
        }

        /// <summary>
        /// Starts with an empty set for the requested user, so an absent setting gives an object
        /// with no values rather than null.
        /// </summary>
        public UserSettings GetUserSettings(int securityContextUserId, int userId, string settingsName)
        {
            var reader = _dataProvider.Value.GetUserSettings(securityContextUserId, userId, settingsName);
            UserSettings settings = new UserSettings();
            settings.UserId = userId;
            settings.SettingsName = settingsName;

            bool settingsNeedUpdate = false;
            while (reader.Read())
            {
                // UserId is overwritten with the owner of each row. When values are inherited this
                // is the ancestor's id, which GetUserSettingsWithoutInheritance relies on.
                settings.UserId = (int)reader["UserID"];

                string value = (string)(reader["PropertyValue"]);
                string name = (string)(reader["PropertyName"]);

                // A value flagged as encrypted that does not decrypt to anything is kept as read,
                // and the whole set is marked for saving.
                if (settings.IsEncrypted(name))
                {
                    var decryptedValue = CryptoUtils.Decrypt(value, _systemController);
                    if (!string.IsNullOrEmpty(decryptedValue))
                    {
                        value = decryptedValue;
                    }

                    if (string.IsNullOrEmpty(decryptedValue) && !string.IsNullOrEmpty(value))
                    {
                        settingsNeedUpdate = true;
                    }
                }

                settings[name] = value;
            }
            reader.Close();

            // Saving goes through UpdateUserSettings, which encrypts flagged values, so a value
            // that could not be decrypted is stored encrypted from then on.
            if (settingsNeedUpdate)
            {
                UpdateUserSettings(settings);
            }

            return settings;
        }

        /// <summary>
        /// Serializes the settings to a properties XML document and replaces the stored set.
        /// Returns 0 or, for the exchange policy, the result of scheduling the password sync task.
        /// A user id that has no user row fails before any task is opened.
        /// </summary>
        public int UpdateUserSettings(UserSettings settings)
        {
            // check account
            UserInfo user = GetUserInternally(settings.UserId);
            int result = 0;

            _taskManager.Value.StartTask("USER", "UPDATE_SETTINGS", user.Username, user.UserId);

            try
            {
                // create XML document
                XmlDocument doc = new XmlDocument();
                // Each pair becomes a property element with name and value attributes; values
                // whose names are flagged as encrypted are encrypted here, and this is the only
                // place they are.
                XmlElement props = doc.CreateElement("properties");

                if (settings.SettingsArray != null)
                {
                    foreach (var pair in settings.SettingsArray)
                    {
                        XmlElement prop = doc.CreateElement("property");

                        string name = pair[0];
                        string value = pair[1];

                        prop.SetAttribute("name", name);
                        prop.SetAttribute("value", settings.IsEncrypted(name)
                            ? CryptoUtils.Encrypt(value, _systemController)
                            : value);
                        props.AppendChild(prop);
                    }
                }


                // Saving the exchange policy also schedules a one-time password-policy sync.
                // Notification days and maximum age are parsed from the mailbox policy string, and
                // ITEM_ID -1 is passed as the item.
                if (settings.SettingsName == UserSettings.EXCHANGE_POLICY)
                {
                    OrganizationPasswordSettings options = OrganizationPasswordSettingsHelper.ParseFromString(settings[UserSettings.MAILBOX_PASSWORD_POLICY]);
                    result = _schedulerTaskHelper.Value.CreateOneTimeTask(1, ScheduleTaskCode.MOS_PASSWORD_POLICY_SYNC_TASK, "Mos O365 password policy sync",
                        new ScheduleTaskParameterInfo[]
                        {
                        new ScheduleTaskParameterInfo()
                        {
                            DataType = ScheduleTaskParameterType.Integer,
                            ParameterId = "ITEM_ID",
                            ParameterValue = "-1"
                        },
                        new ScheduleTaskParameterInfo()
                        {
                            DataType = ScheduleTaskParameterType.Integer,
                            ParameterId = "NOTIFICATION_DAYS",
                            ParameterValue = options.NotificationDays.ToString()
                        },
                        new ScheduleTaskParameterInfo()
                        {
                            DataType = ScheduleTaskParameterType.Integer,
                            ParameterId = "VALIDITY_PERIOD",
                            ParameterValue = options.MaxPasswordAge.ToString()
                        },

                        });

                    // A scheduling failure is only logged; the settings are still saved and the
                    // negative code is returned.
                    if (result < 0)
                    {
                        _taskManager.Value.WriteError($"Error code: {result}");
                    }
                }

                // Saving ecommerce settings refreshes the ecommerce tasks before the settings
                // themselves are written.
                if (settings.SettingsName == UserSettings.ECOMMERCE_SETTINGS_POLICY)
                {
                    _ecommerceController.Value.UpdateTasks();
                }


                // The settings are written with the current caller as the acting user, after the
                // side effects above have run.
                string xml = props.OuterXml;

                // update settings
                _dataProvider.Value.UpdateUserSettings(this._securityContext.Value.User.UserId, settings.UserId,
                    settings.SettingsName, xml);

                return result;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }
        #endregion

        #region peer roles
        public List<PeerRole> GetPeerRoles(int userId)
        {
            DataSet res = _dataProvider.Value.GetPeerRoles(userId);

            List<PeerRole> roles = new List<PeerRole>();
            ObjectUtils.FillCollectionFromDataSet(roles, res);

            return roles;
        }

        public List<PeerRoleModule> GetPeerRoleModules(int peerRoleId)
        {
            DataSet ds = _dataProvider.Value.GetPeerRoleModules(peerRoleId);
            List<PeerRoleModule> res = new List<PeerRoleModule>();
            ObjectUtils.FillCollectionFromDataSet(res, ds);

            return res;
        }

        public PeerRole GetPeerRole(int id)
        {
            IDataReader reader = _dataProvider.Value.GetPeerRole(id);
            return ObjectUtils.FillObjectFromDataReader<PeerRole>(reader);
        }

        public int GetPeerRoleUsers(int id)
        {
            // A peer is counted under its owner's id, so peers and their owner see the same role
            // counts.
            int userId = _securityContext.Value.User.IsPeer ? _securityContext.Value.User.OwnerId : _securityContext.Value.User.UserId;
            return _dataProvider.Value.GetPeerRoleUsers(userId, id);
        }

        /// <summary>
        /// Returns the new role id or a negative code. Demo administrators are refused first, then
        /// peers that have a peer role; that second case reuses the demo-account code.
        /// </summary>
        public int AddPeerRole(PeerRole peerRole)
        {
            // demand administrator
            int accountCheck = _securityContext.Value.CheckAccount(DemandAccount.NotDemoAdmin);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            if (_securityContext.Value.User.IsPeer && _securityContext.Value.User.PeerRoleId > 0)
            {
                _taskManager.Value.WriteWarning("Peer do not have access to add peer roles");
                return BusinessErrorCodes.ERROR_USER_DEMO_ACCOUNT;
            }

            // start task
            _taskManager.Value.StartTask("USER", "ADD_PEERROLE", peerRole.Name);

            LogExtension.WriteObject(peerRole, _taskManager);

            try
            {
                int result = _dataProvider.Value.AddPeerRole(_securityContext.Value.User.UserId, peerRole.OwnerUserId,
                     peerRole.Name);

                // The data layer reports a duplicate name as -1 and missing rights as -2; each is
                // mapped to its own business code.
                if (result == -1)
                {
                    _taskManager.Value.WriteWarning("Peer Role with such name already exists");
                    return BusinessErrorCodes.ERROR_USER_PEERROLE_DUPLICATE;
                }
                else if (result == -2)
                {
                    _taskManager.Value.WriteWarning("You do not have access to adding peer roles");
                    return BusinessErrorCodes.ERROR_USER_PEERROLE_ADD_ACCESS;
                }

                return result;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public int UpdatePeerRole(PeerRole peerRole)
        {
            int accountCheck = _securityContext.Value.CheckAccount(DemandAccount.NotDemoAdmin);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            if (_securityContext.Value.User.IsPeer && _securityContext.Value.User.PeerRoleId > 0)
            {
                _taskManager.Value.WriteWarning("Peer do not have access to update peer roles");
                return BusinessErrorCodes.ERROR_USER_DEMO_ACCOUNT;
            }

            // start task
            _taskManager.Value.StartTask("USER", "UPDATE_PEERROLE", peerRole.Name);

            LogExtension.WriteObject(peerRole, _taskManager);

            try
            {
                // The current caller is passed as both the acting user and the owner, so only
                // roles under the caller's account can change.
                _dataProvider.Value.UpdatePeerRole(_securityContext.Value.User.UserId, _securityContext.Value.User.UserId,
                    peerRole.Id, peerRole.Name, peerRole.Inheritable);

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public int DeletePeerRole(int id)
        {
            // demand administrator
            int accountCheck = _securityContext.Value.CheckAccount(DemandAccount.NotDemoAdmin);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            if (_securityContext.Value.User.IsPeer && _securityContext.Value.User.PeerRoleId > 0)
            {
                _taskManager.Value.WriteWarning("Peer do not have access to delete peer roles");
                return BusinessErrorCodes.ERROR_USER_DEMO_ACCOUNT;
            }

            _taskManager.Value.StartTask("USER", "DELETE_PEERROLE");

            try
            {
                // The role is looked up before deleting so its name can be logged as the task
                // item, and a missing role throws instead of silently succeeding.
                var peerRole = GetPeerRole(id);

                if (peerRole == null)
                {
                    throw new Exception("Peer Role could not be found");
                }
                LogExtension.WriteObject(peerRole, _taskManager);
                LogExtension.SetItemName(peerRole.Name, _taskManager);

                _dataProvider.Value.DeletePeerRole(_securityContext.Value.User.UserId, _securityContext.Value.User.UserId, peerRole.Id);

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public int AddPeerRoleModule(PeerRoleModule peerRoleModule)
        {
            // demand administrator
            int accountCheck = _securityContext.Value.CheckAccount(DemandAccount.NotDemoAdmin);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            if (_securityContext.Value.User.IsPeer && _securityContext.Value.User.PeerRoleId > 0)
            {
                _taskManager.Value.WriteWarning("Peer do not have access to add peer roles");
                return BusinessErrorCodes.ERROR_USER_DEMO_ACCOUNT;
            }

            _taskManager.Value.StartTask("USER", "ADD_PEERROLEMODULE", peerRoleModule.PageControlName);

            LogExtension.WriteObject(peerRoleModule, _taskManager);

            try
            {
                var peerRole = GetPeerRole(peerRoleModule.PeerRoleId);

                if (peerRole == null)
                {
                    throw new Exception("Peer Role could not be found");
                }

                // Only the page, control and access type are stored; the role must exist, or the
                // method throws.
                _dataProvider.Value.AddPeerRoleModule(_securityContext.Value.User.UserId,
                    _securityContext.Value.User.UserId, peerRole.Id,
                    peerRoleModule.Page, peerRoleModule.Control,
                    peerRoleModule.AccessType);

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public int ClearPeerRoleModules(int peerRoleId)
        {
            // demand administrator
            int accountCheck = _securityContext.Value.CheckAccount(DemandAccount.NotDemoAdmin);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            if (_securityContext.Value.User.IsPeer && _securityContext.Value.User.PeerRoleId > 0)
            {
                _taskManager.Value.WriteWarning("Peer do not have access to delete peer roles");
                return BusinessErrorCodes.ERROR_USER_DEMO_ACCOUNT;
            }

            _taskManager.Value.StartTask("USER", "CLEAR_PEERROLEMODULES");

            try
            {
                var peerRole = GetPeerRole(peerRoleId);

                if (peerRole == null)
                {
                    throw new Exception("Peer Role could not be found");
                }
                LogExtension.WriteObject(peerRole, _taskManager);
                LogExtension.SetItemName(peerRole.Name, _taskManager);

                _dataProvider.Value.ClearPeerRoleModules(_securityContext.Value.User.UserId, _securityContext.Value.User.UserId, peerRoleId);

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns -1 for non-peers and for peers without a role, meaning no peer-role restriction
        /// applies. Null page or control values are replaced with empty strings before the lookup.
        /// </summary>
        public int GetPeerRoleAccess(string page, string control)
        {
            //default
            if (!_securityContext.Value.User.IsPeer || _securityContext.Value.User.PeerRoleId == -1)
            {
                return -1;
            }

            page = page ?? "";
            control = control ?? "";

            return _dataProvider.Value.GetPeerRoleAccess(_securityContext.Value.User.PeerRoleId, page, control);
        }

        #endregion
        #region user restores

        /// <summary>
        /// Lists the masked email and phone on file so a user can pick how to receive a reset code.
        /// An unknown user gives null and an account with neither gives an empty list.
        /// </summary>
        public List<UserRestoreType> GetRestoreTypes(string username, string ip)
        {
            _taskManager.Value.StartTask("USER", "GET_RESTORE_TYPES", username);
            _taskManager.Value.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);

                if (user == null)
                {
                    _taskManager.Value.WriteWarning("Account not found");
                    return null;
                }

                string email = string.Empty;

                // The first character of the local part is kept, followed by as many asterisks as
                // the '@' position minus one, then the last local character and the whole domain.
                // With '@' at index 5, four asterisks are written.
                if (user.Email != null && user.Email.Contains("@"))
                {
                    email = user.Email.Substring(0, 1);
                    int index = user.Email.IndexOf('@');

                    for (int i = 0; i < index - 1; i++)
                    {
                        email += "*";
                    }

                    email += user.Email.Substring(index - 1);
                }

                string phone = string.Empty;
                // All but the last two characters of the phone become asterisks: a ten-digit
                // number shows eight asterisks and its last two digits. Numbers of two characters
                // or fewer are shown unmasked, and a null number yields an empty string, so no SMS
                // option is offered.
                int numberTail = 2;

                if (user.SecondaryPhone != null)
                {
                    for (int i = 0; i < user.SecondaryPhone.Length - numberTail; i++)
                    {
                        phone += "*";
                    }
                }

                if (user.SecondaryPhone == null || numberTail >= user.SecondaryPhone.Length)
                {
                    phone += user.SecondaryPhone;
                }
                else
                {
                    phone += user.SecondaryPhone.Substring(user.SecondaryPhone.Length - numberTail);
                }

                var result = new List<UserRestoreType>();

                if (!string.IsNullOrEmpty(email))
                {
                    result.Add(new UserRestoreType()
                    {
                        Type = UserRestoreTypes.Email,
                        Address = email
                    });
                }

                if (!string.IsNullOrEmpty(phone))
                {
                    result.Add(new UserRestoreType()
                    {
                        Type = UserRestoreTypes.Sms,
                        Address = phone
                    });
                }

                if (!result.Any())
                {
                    _taskManager.Value.WriteWarning("User do not have email or phone to restore pass.");
                }

                return result;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns 0 after sending, and also 0 when the account is not found. An expired peer
        /// invitation is refused before any code is made.
        /// </summary>
        public int SendPasswordReminder(string username, string ip, UserRestoreTypes type)
        {
            _taskManager.Value.StartTask("USER", "SEND_REMINDER", username);
            _taskManager.Value.WriteParameter("IP", ip);
            try
            {
                UserInfo user = GetUserByUsername(username, ip);

                if (user != null && user.IsPeer && PeerInvitationIsExpired(user.UserId))
                {
                    _taskManager.Value.WriteWarning("Your invitation code expired. Please contact with Administrator.");
                    return BusinessErrorCodes.ERROR_PEER_INVITATION_EXPIRED;
                }
                byte[] randomBytes = new byte[4];
                using (var random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(randomBytes);
                }
                // The code is 100000 plus a random value modulo 899999, which gives a six-digit
                // number from 100000 to 999998.
                int onetimePass = 100000 + (int)(BitConverter.ToUInt32(randomBytes, 0) % 899999);

                PasswordReminderLetter model = PasswordReminderLetterExtension.GetModel(username, onetimePass, this);
                if (model == null)
                {
                    _taskManager.Value.WriteWarning("Account not found");
                    return 0;
                }

                MailTemplateItem template = GetMailTemplate(model.User.UserId, MailTemplateName.PasswordReminderLetter);

                // The code is stored encrypted before anything is sent, so a code is on file even
                // when sending fails afterwards. CheckUserRestoreCode decrypts and compares it.
                _dataProvider.Value.SetUserOneTimePassword(model.User.UserId, CryptoUtils.Encrypt(onetimePass.ToString(), _systemController));

                TemplateHashtable hashtable = model.GetTemplateHashtable(this, _organizationController.Value);

                if (type == UserRestoreTypes.Email)
                {
                    string from = template.From;
                    string cc = template.CC;
                    string subject = template.Subject;
                    string body = model.User.HtmlMail ? template.HtmlBody : template.TextBody;
                    bool isHtml = model.User.HtmlMail;
                    MailPriority priority = template.Priority;

                    // Only the email path checks for an empty body and returns a business code;
                    // the SMS path sends whatever the evaluated SmsBody holds.
                    if (string.IsNullOrEmpty(body))
                    {
                        return BusinessErrorCodes.ERROR_ORGANIZATION_NOTIFY_LETTER_EMPTY_BODY;
                    }

                    subject = _packageController.Value.EvaluateTemplate(subject, hashtable);
                    body = _packageController.Value.EvaluateTemplate(body, hashtable);

                    _mailHelper.Value.SendMessage(from, model.User.Email, cc, subject, body, GetUserGlobalMailCSSSettings(model.User.UserId), priority, isHtml);
                }
                else if (type == UserRestoreTypes.Sms)
                {
                    string smsTo = model.User.SecondaryPhone;

                    if (string.IsNullOrEmpty(smsTo))
                    {
                        throw new Exception("Mobile phone is empty");
                    }

                    string body = template.SmsBody;

                    body = _packageController.Value.EvaluateTemplate(body, hashtable);

                    _taskManager.Value.Write("SmsTo : " + smsTo);

                    MessageResource message = _organizationController.Value.SendSms(smsTo, body, model.User.Country);

                    // Same Twilio status handling as the two-factor SMS: Failed or Undelivered
                    // throws with the service's message or its status and code.
                    if (message.Status == MessageResource.StatusEnum.Failed || message.Status == MessageResource.StatusEnum.Undelivered)
                    {
                        if (!string.IsNullOrEmpty(message.ErrorMessage))
                        {
                            throw new Exception(message.ErrorMessage);
                        }
                        throw new Exception("Unknown exception from Twilio.Rest.Api.V2010.Account.MessageResource.Create." + $" Status - {message.Status}." + $" ErrorCode - {message.ErrorCode}.");
                    }

                    _taskManager.Value.Write($"Twilio status : {message.Status}");
                    _taskManager.Value.Write("Twilio sid : " + message.Sid);
                }
                else
                {
                    throw new Exception("Invalid UserRestoreTypes " + type.ToString());
                }

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public int VerifyRestoreCode(string username, string code, string ip)
        {
            _taskManager.Value.StartTask("USER", "VERIFY_RESTORE_CODE", username);
            _taskManager.Value.WriteParameter("IP", ip);
            try
            {
                // A null user is passed on; CheckUserRestoreCode reports it as a wrong or expired
                // code after the same delay as any other attempt.
                UserInfoInternal user = GetUserInternally(username);

                var codeVerification = CheckUserRestoreCode(code, user);

                if (codeVerification < 0)
                {
                    _taskManager.Value.WriteWarning($"Verification code is incorrect or expired. Error code: {codeVerification}");
                    return codeVerification;
                }

                return codeVerification;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public int RestorePasswordChange(string username, string code, string newPassword, string ip)
        {
            _taskManager.Value.StartTask("USER", "RestorePasswordChange", username);
            _taskManager.Value.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);

                var codeVerification = CheckUserRestoreCode(code, user);
                if (codeVerification < 0)
                {
                    _taskManager.Value.WriteWarning($"Verification code is incorrect or expired. Error code: {codeVerification}");
                    return codeVerification;
                }

                // The password is changed with systemPackageId as the actor, since the caller is
                // not signed in.
                return ChangeUserPassword(user.UserId, newPassword, systemPackageId);

            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public int ChangePeerPassword(string username, string newPassword, string ip)
        {
            _taskManager.Value.StartTask("USER", "CHANGE_PEER_PASSWORD", username);
            _taskManager.Value.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);

                // The expiry check applies only to peers, and only while their temporary-password
                // flag is set.
                if (user.IsPeer && PeerInvitationIsExpired(user.UserId))
                {
                    _taskManager.Value.WriteWarning("Your invitation code expired. Please contact with Administrator.");
                    return BusinessErrorCodes.ERROR_PEER_INVITATION_EXPIRED;
                }

                var result = ChangeUserPassword(user.UserId, newPassword, systemPackageId);
                if (result < 0)
                {
                    _taskManager.Value.WriteWarning($"Changing peer password finished with error. Error code: {result}");
                    return result;
                }

                // After a successful change the temporary-password flag is cleared and the
                // invitation row removed, which stops AuthenticateUser from asking for the
                // invitation again.
                UpdatePeerPasswordSetting(user.UserId, null);

                DeletePeerInvitation(user.UserId);

                return result;

            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public int ChangeUserPassword(string username, string newPassword, string ip)
        {
            var result = 0;
            // The result is set inside the task callback through the captured variable and
            // returned after the task finishes.
            _taskManager.Value.RunActionInsideTask("USER", "CHANGE_USER_PASSWORD", () =>
            {
                _taskManager.Value.WriteParameter("IP", ip);

                UserInfoInternal user = GetUserInternally(username);
                // UserInvitationIsExpired returns false when the invited flag is not set, so users
                // who were never invited pass this check.
                if (UserInvitationIsExpired(user.UserId))
                {
                    _taskManager.Value.WriteWarning("Your invitation code expired. Please contact with Administrator.");
                    result = BusinessErrorCodes.CHANGE_USER_FAIL_IVNITATION_EXPIRED;
                    return;
                }

                var changePasswordResult = ChangeUserPassword(user.UserId, newPassword, systemPackageId);
                if (changePasswordResult < 0)
                {
                    _taskManager.Value.WriteWarning($"Changing peer password finished with error. Error code: {changePasswordResult}");
                    result = changePasswordResult;
                    return;
                }

                // Clearing the flag and removing the invitation row ends the invited state that
                // AuthenticateUser checks.
                UpdateUserInvitedSetting(user.UserId, null);

                DeleteUserInvitation(user.UserId);
            });


            return result;
        }

        public int ChangePeerPasswordAfterReset(string username, string newPassword, string ip)
        {
            _taskManager.Value.StartTask("USER", "CHANGE_PEER_PASSWORD_AFTER_RESET", username);
            _taskManager.Value.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);

                // No invitation check here: this path follows an administrator reset and only
                // clears the temporary-password flag afterwards.
                var result = ChangeUserPassword(user.UserId, newPassword, systemPackageId);
                if (result < 0)
                {
                    _taskManager.Value.WriteWarning($"Changing peer password finished with error. Error code: {result}");
                    return result;
                }

                UpdatePeerPasswordSetting(user.UserId, null);

                return result;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public string GetPasswordPolicy(string username, string code, string ip)
        {
            _taskManager.Value.StartTask("USER", "GET_PASSWORD_POLICY", username);
            _taskManager.Value.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);

                // The non-secure check skips the two-second delay. A failed check gives an empty
                // policy string rather than an error.
                var codeVerification = CheckUserRestoreCode(code, user, false);
                if (codeVerification < 0)
                {
                    _taskManager.Value.WriteWarning($"Verification code is incorrect or expired. Error code: {codeVerification}");
                    return "";
                }

                var userSettings = GetUserSettings(user.UserId, UserSettings.CYNEDEX_POLICY);
                var passwordPolicy = userSettings[UserSettings.PASSWORD_POLICY];

                return passwordPolicy;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public string GetPasswordPolicyForPeer(string username, string ip)
        {
            _taskManager.Value.StartTask("USER", "GET_PASSWORD_POLICY_FOR_PEER", username);
            _taskManager.Value.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);

                var userSettings = GetUserSettings(user.UserId, UserSettings.CYNEDEX_POLICY);
                var passwordPolicy = userSettings[UserSettings.PASSWORD_POLICY];

                return passwordPolicy;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public string GetPasswordPolicyForUser(string username, string ip)
        {
            _taskManager.Value.StartTask("USER", "GET_PASSWORD_POLICY_FOR_USER", username);
            _taskManager.Value.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);

                var userSettings = GetUserSettings(user.UserId, UserSettings.CYNEDEX_POLICY);
                var passwordPolicy = userSettings[UserSettings.PASSWORD_POLICY];

                return passwordPolicy;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns OK, a wrong-or-expired code, or an expired code. The code is compared first, so
        /// a wrong code never reveals whether an old one has expired.
        /// </summary>
        private int CheckUserRestoreCode(string code, UserInfoInternal user, bool secure = true)
        {

            if (secure)
            {
                // The delay is taken under the shared lock, so concurrent checks wait in turn:
                // five simultaneous calls take about ten seconds in all.
                lock (lockObj)
                {
                    Thread.Sleep(2000);
                }
            }

            if (user == null)
            {
                return BusinessErrorCodes.ERROR_USER_WRONG_OR_EXPIRED_CODE;
            }

            if (code != CryptoUtils.Decrypt(user.OneTimePasswordState, _systemController))
            {
                return BusinessErrorCodes.ERROR_USER_WRONG_OR_EXPIRED_CODE;
            }

            // The lifetime is counted in minutes from the user's Changed time. With a 15-minute
            // lifespan, a code checked 20 minutes after that time is expired.
            if (user.Changed.AddMinutes(this.GetResetCodeLifeSpan(user.UserId)) < DateTime.Now)
            {
                return BusinessErrorCodes.ERROR_USER_VERIFICATION_CODE_EXPIRED;
            }

            return BusinessErrorCodes.OK;
        }

        /// <summary>
        /// Writes one value into the temporary-password setting and saves the set. A null value
        /// clears the flag, since readers test for a non-empty string.
        /// </summary>
        private void UpdatePeerPasswordSetting(int userId, string value)
        {
            UserSettings settings = GetUserSettings(userId, UserSettings.PEER_SET_TEMP_PASSWORD);

            // When the settings object comes back without a values array, a new one is built for
            // this user with only this setting, instead of writing into the empty object.
            if ((settings != null && settings.SettingsArray == null) || settings == null)
            {
                settings = new UserSettings
                {
                    UserId = userId,
                    SettingsName = UserSettings.PEER_SET_TEMP_PASSWORD,
                    [UserSettings.PEER_SET_TEMP_PASSWORD] = value
                };
            }
            else
            {
                settings[UserSettings.PEER_SET_TEMP_PASSWORD] = value;
            }

            UpdateUserSettings(settings);
        }
        /// <summary>
        /// Same pattern as UpdatePeerPasswordSetting, for the invitation-sent flag that
        /// AuthenticateUser and IsUserInvited read.
        /// </summary>
        private void UpdateUserInvitedSetting(int userId, string value)
        {
            UserSettings settings = GetUserSettings(userId, UserSettings.USER_INVITATION_SENT);

            if ((settings != null && settings.SettingsArray == null) || settings == null)
            {
                settings = new UserSettings
                {
                    UserId = userId,
                    SettingsName = UserSettings.USER_INVITATION_SENT,
                    [UserSettings.USER_INVITATION_SENT] = value
                };
            }
            else
            {
                settings[UserSettings.USER_INVITATION_SENT] = value;
            }

            UpdateUserSettings(settings);
        }
        private void PrepareAndSendPeerInvitationEmail(PeerInvitationLetter model, int userId)
        {
            _taskManager.Value.StartTask("USER", "PREPARE_AND_SEND_PEER_INVITATION_EMAIL", model.User.Username);

            try
            {
                MailTemplateItem template = GetMailTemplate(model.User.UserId, MailTemplateName.PeerInvitationLetter);
                TemplateHashtable templateHashtable = model.GetTemplateHashtable(this, _organizationController.Value);

                string from = template.From;
                string cc = template.CC;
                string subject = template.Subject;
                bool isHtml = model.User.HtmlMail;
                string body = isHtml ? template.HtmlBody : template.TextBody;
                MailPriority priority = template.Priority;

                // An empty body is logged as a warning and nothing is sent; the invitation itself
                // stays in place.
                if (string.IsNullOrEmpty(body))
                {
                    _taskManager.Value.WriteWarning("The letter body is empty.");
                    return;
                }

                subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
                body = _packageController.Value.EvaluateTemplate(body, templateHashtable);

                _mailHelper.Value.SendMessage(from, model.User.Email, cc, subject, body, GetUserGlobalMailCSSSettings(userId), priority, isHtml);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        #endregion

        #region Peer Invitations

        public int AddPeerInvitation(int userId, string inviteCode, DateTime createdCode, DateTime expiredCode)
        {
            _taskManager.Value.StartTask("USER", "ADD_PEER_INVITATION");
            _taskManager.Value.WriteParameter("PEER_ID", userId);

            try
            {
                return _dataProvider.Value.AddPeerInvitation(userId, inviteCode, createdCode, expiredCode);

            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public int UpdatePeerInvitation(PeerInvitation updatedPeerInvitation)
        {
            _taskManager.Value.StartTask("USER", "UPDATE_PEER_INVITATION");
            _taskManager.Value.WriteParameter("PEER_ID", updatedPeerInvitation.UserId);

            try
            {
                return _dataProvider.Value.UpdatePeerInvitation(updatedPeerInvitation);

            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public int DeletePeerInvitation(int userId)
        {
            _taskManager.Value.StartTask("USER", "DELETE_PEER_INVITATION");
            _taskManager.Value.WriteParameter("PEER_ID", userId);

            try
            {
                return _dataProvider.Value.DeletePeerInvitation(userId);

            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Removes every invitation row for the user in one save and returns Success; failures
        /// inside are handled by RunActionInsideTask.
        /// </summary>
        public int DeleteUserInvitation(int userId)
        {
            _taskManager.Value.RunActionInsideTask("USER", "DELETE_USER_INVITATION", () =>
            {
                _taskManager.Value.WriteParameter("PEER_ID", userId);

                using (var db = CreateDbContext())
                {
                    foreach (var invitation in db.UserInvitations.Where(invitation => invitation.UserId == userId))
                    {
                        db.UserInvitations.Remove(invitation);
                    }
                    db.SaveChanges();
                }
            });

            return OperationResultCodes.Success;

        }

        public PeerInvitationsPaged GetPeersInvitationsPaged(int userId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows)
        {

            _taskManager.Value.StartTask("USER", "GET_PEERS_INVITATIONS_PAGED");
            _taskManager.Value.WriteParameter("PEER_ID", userId);

            try
            {
                var result = new PeerInvitationsPaged();

                using (IDataReader reader = _dataProvider.Value.GetPeersInvitationsPaged(userId, filterColumn, filterValue,
                    sortColumn, startRow, maximumRows))
                {
                    // The reader holds two result sets: a single count row first, then the page of
                    // invitation rows.
                    reader.Read();
                    result.Count = (int)reader[0];
                    reader.NextResult();
                    result.Items = ObjectUtils.CreateListFromDataReader<PeerInvitation>(reader).ToArray();
                    return result;
                }

            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Paging is done in memory: all descendants of account systemPackageId are loaded, kept
        /// when NeedApproving is set, and each gets its invitation row from the context. Count and
        /// paging both run inside the using block because the lazy projection still queries the
        /// open context.
        /// </summary>
        public UserForApprovingPaged GetUsersForApprovingPaged(int userId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows)
        {
            var result = new UserForApprovingPaged();

            _taskManager.Value.RunActionInsideTask("USER", "GET_USERS_INVITATIONS_PAGED", () =>
            {
                _taskManager.Value.WriteParameter("USER_ID", userId);
                using (var db = CreateDbContext())
                {
                    var usersForApproving = GetUsers(systemPackageId, true).Where(info => info.NeedApproving).Select(
                    info =>
                    {
                        var userInfoForApproving = new UserInfoForApproving(info);

                        userInfoForApproving.UserInvitation = db.UserInvitations.FirstOrDefault(i => i.UserId == info.UserId);

                        return userInfoForApproving;
                    });

                    var usersForApprovingFiltered = FilterUserInvitations(usersForApproving.AsQueryable(), filterColumn, filterValue);

                    result.Count = usersForApprovingFiltered.Count();

                    result.Items =
                        SortUserInvitations(usersForApprovingFiltered, sortColumn).Skip(startRow).Take(maximumRows)
                            .ToArray();
                }
            });
            return result;
        }

        /// <summary>
        /// Accepts a column name optionally followed by " DESC"; the name is matched in lower case.
        /// Empty or unknown columns sort by user name ascending. For example, "ExpiredCode DESC"
        /// sorts by invitation expiry, newest first.
        /// </summary>
        private IQueryable<UserInfoForApproving> SortUserInvitations(IQueryable<UserInfoForApproving> invitations, string sortColumnWithWay)
        {
            if (string.IsNullOrEmpty(sortColumnWithWay))
                return invitations.OrderBy(t => t.UserName);

            var sortColumn = sortColumnWithWay;
            bool isDescOrder = sortColumn.EndsWith("DESC");

            if (isDescOrder)
            {
                sortColumn = Regex.Replace(sortColumn, " DESC$", "");
            }

            switch (sortColumn.ToLower())
            {
                case "username":
                    {
                        return isDescOrder
                            ? invitations.OrderByDescending(t => t.UserName)
                            : invitations.OrderBy(t => t.UserName);
                    }
                case "createdcode":
                    {
                        return isDescOrder
                            ? invitations.OrderByDescending(t => t.UserInvitation.CreatedCode)
                            : invitations.OrderBy(t => t.UserInvitation.CreatedCode);
                    }
                case "expiredcode":
                    {
                        return isDescOrder
                            ? invitations.OrderByDescending(t => t.UserInvitation.ExpiredCode)
                            : invitations.OrderBy(t => t.UserInvitation.ExpiredCode);
                    }
                default:
                    return invitations.OrderBy(t => t.UserName);
            }
        }

        /// <summary>
        /// Only the username column filters; the match is a case-sensitive substring test. Any
        /// other column or an empty value returns the input unchanged.
        /// </summary>
        private IQueryable<UserInfoForApproving> FilterUserInvitations(IQueryable<UserInfoForApproving> invitations, string filterColumn, string filterValue)
        {
            if (string.IsNullOrEmpty(filterColumn) || string.IsNullOrEmpty(filterValue))
                return invitations;

            switch (filterColumn.ToLower())
            {
                case "username":
                    {
                        return invitations.Where(t => t.Username.Contains(filterValue));
                    }
                default:
                    return invitations;
            }
        }

        /// <summary>
        /// Issues a fresh password and invite code for an existing peer invitation and resets its
        /// dates. The password is changed without a notice mail, because the new password travels
        /// inside the invitation.
        /// </summary>
        public void UpdatePeerInvitationCreatedCode(int userId, string baseUrl)
        {
            _taskManager.Value.StartTask("USER", "UPDATE_PEER_INVITATION_CREATED_CODE");
            _taskManager.Value.WriteParameter("PEER_ID", userId);
            try
            {
                var user = GetUserInternally(userId);

                if (user == null)
                {
                    _taskManager.Value.Write($"User with id = {userId} not found.");
                    throw new ObjectNotFoundException($"User with id = {userId} not found.");
                }

                string password = GeneratePassword();
                string inviteCode = GenerateInviteCode(user.Username, password);
                string inviteUrl = baseUrl + HttpUtility.UrlEncode(inviteCode);

                int changePasswordResult = ChangeUserPassword(userId, password, sendEmail: false);

                if (changePasswordResult < 0)
                {
                    _taskManager.Value.Write($"Change password for user {userId} finished with errors.");
                    throw new Exception($"Change password for user {userId} finished with errors.");
                }

                var currentPeerInvitation = GetPeerInvitationByUserId(userId);

                if (currentPeerInvitation == null)
                {
                    _taskManager.Value.Write($"Peer invitation for user = {userId} not found.");
                    throw new ObjectNotFoundException($"Peer invitation with for user = {userId} not found.");
                }

                var peerInvitationLifetime = Utils.GetPartsValueSafe(GetCynedexPolicyParts(userId), 20, 0);

                currentPeerInvitation.InviteCode = inviteCode;
                // CreatedCode is today's UTC midnight and the expiry is that plus the lifetime
                // hours, so a 48-hour lifetime expires two calendar days later.
                currentPeerInvitation.CreatedCode = DateTime.UtcNow.Date;
                currentPeerInvitation.ExpiredCode = currentPeerInvitation.CreatedCode.AddHours(peerInvitationLifetime);


                // The letter is sent before the invitation row is updated; if sending throws, the
                // row keeps its old code and dates.
                SendPeerInvitationLetter(user, userId, password, inviteUrl);
                UpdatePeerInvitation(currentPeerInvitation);

            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public void ReinvitePeer(int userId, string baseUrl)
        {
            // Peer re-invitations write a peer invitation with a policy-based expiry and resend
            // the peer letter.
            InviteUserOrPeer(userId, baseUrl, false, isPeer: true);
        }

        public void ReInviteUser(int userId, string baseUrl, bool selfCreatedUser)
        {
            // With selfCreatedUser false, a plain user gets a new password and invitation row but
            // no letter from InviteUserOrPeer.
            InviteUserOrPeer(userId, baseUrl, selfCreatedUser, false);
        }

        public void InviteUser(string inviteKey)
        {

            // The key is the encrypted "userId,baseUrl" string produced by
            // SendAccountSelfCreatedApproveLetter.
            string credentials = CryptoUtils.Decrypt(inviteKey, _systemController);

            if (credentials.IsNullOrEmpty())
            {
                throw new ApplicationException("Invite data is wrong");
            }

            // The first part is the user id; the remaining parts are joined back together without
            // separators to form the base URL.
            string[] parsedCredentials = credentials.Split(',');
            int userId = int.Parse(parsedCredentials[0]);
            string baseUrl =
                parsedCredentials.Skip(1).Aggregate("", (s, s1) => s + s1);

            InviteUserOrPeer(userId, baseUrl, true, false);
        }

        /// <summary>
        /// Resets the user's password to a random one, stores the invitation, and mails it when
        /// appropriate. Peers get a peer invitation with a dated expiry and the peer letter;
        /// self-created users get the self-created invite letter and are activated once it is sent.
        /// </summary>
        private void InviteUserOrPeer(int userId, string baseUrl, bool selfCreatedUser, bool isPeer)
        {
            _taskManager.Value.RunActionInsideTask("USER",
                isPeer ? "PEER_INVITATION_REINVITE_PEER" : "USER_INVITATION_INVITE", () =>
                {
                    _taskManager.Value.WriteParameter("USER_ID", userId);
                    var user = GetUserInternally(userId);
                    if (user == null)
                    {
                        _taskManager.Value.Write($"User with id = {userId} not found.");
                        throw new ObjectNotFoundException($"User with id = {userId} not found.");
                    }
                    string password = GeneratePassword();
                    string inviteCode = GenerateInviteCode(user.Username, password);
                    string inviteUrl = baseUrl + HttpUtility.UrlEncode(inviteCode);
                    int changePasswordResult = ChangeUserPassword(userId, password, sendEmail: false);

                    if (changePasswordResult < 0)
                    {
                        _taskManager.Value.Write($"Change password for user {userId} finished with errors.");
                        throw new Exception($"Change password for user {userId} finished with errors.");
                    }

                    // Here the lifetime defaults to 24 hours when the policy has no part 20.
                    int peerInvitationLifetime = Utils.GetPartsValueSafe(GetCynedexPolicyParts(userId), 20, 24);
                    DateTime createdDate = DateTime.UtcNow;
                    // User invitations get DateTime.MaxValue as expiry, so UserInvitationIsExpired
                    // never reports them as expired.
                    DateTime expDate = isPeer ? DateTime.UtcNow.AddHours(peerInvitationLifetime) : System.DateTime.MaxValue;

                    if (isPeer)
                    {
                        AddPeerInvitation(userId, inviteCode, createdDate.Date, expDate.Date);
                    }
                    else
                    {
                        // One invitation row per user: an existing row is updated with the new
                        // code and dates, otherwise a new row is added.
                        using (var db = CreateDbContext())
                        {
                            var invitation = db.UserInvitations.FirstOrDefault(i => i.UserId == userId);
                            if (invitation == null)
                            {
                                invitation = new UserInvitation()
                                {
                                    InviteCode = inviteCode,
                                    UserId = userId,
                                    CreatedCode = createdDate,
                                    ExpiredCode = expDate

                                };
                                db.UserInvitations.Add(invitation);
                            }
                            else
                            {
                                invitation.CreatedCode = createdDate;
                                invitation.ExpiredCode = expDate;
                                invitation.InviteCode = inviteCode;
                            }
                            db.SaveChanges();
                        }
                    }

                    if (selfCreatedUser)
                    {
                        int sendSelfCreatedResult = SendAccountSelfCreatedInviteLetter(userId, inviteUrl);

                        // The user is set Active and marked invited only when the letter reports a
                        // non-negative result; a failed send is logged and the account keeps its
                        // previous status.
                        if (sendSelfCreatedResult >= 0)
                        {
                            ChangeUserStatusInternal(userId, UserStatus.Active);
                            UpdateUserInvitedSetting(user.Id, "true");
                        }
                        else
                        {
                            _taskManager.Value.WriteError($"Error send Invitation. ErrorCode = {sendSelfCreatedResult}");
                        }
                    }
                    else
                    {
                        if (isPeer)
                            SendPeerInvitationLetter(user, userId, password, inviteUrl);
                    }
                });
        }

        public void RejectUser(int userId, string reason)
        {
            _taskManager.Value.RunActionInsideTask("USER", "REJECT_USER", () =>
            {
                // Only users still awaiting approval are rejected: they get the rejection letter,
                // then their row is deleted. Other users are left untouched without any message.
                if (GetUser(userId).NeedApproving)
                {
                    SendAccountSelfCreatedRejectionLetter(userId, reason);
                    _dataProvider.Value.DeleteUser(_securityContext.Value.User.UserId, userId);
                }
            });
        }

        public PeerInvitation GetPeerInvitationByUserId(int userId)
        {

            _taskManager.Value.StartTask("USER", "GET_PEER_INVITATION_BY_USER_ID", userId);

            try
            {
                var dataReader = _dataProvider.Value.GetPeerInvitationByUserId(userId);

                // Returns null when the user has no peer invitation row.
                return ObjectUtils.FillObjectFromDataReader<PeerInvitation>(dataReader);

            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public UserInvitation GetUserInvitationByUserId(int userId)
        {
            UserInvitation result = null;
            _taskManager.Value.RunActionInsideTask("USER", "GET_USER_INVITATION_BY_USER_ID", () =>
            {
                using (var db = CreateDbContext())
                {
                    result = db.UserInvitations.FirstOrDefault(i => i.UserId == userId);
                }
            });
            return result;
        }

        /// <summary>
        /// Returns false while the peer's temporary-password flag is not set. With the flag set, a
        /// missing invitation throws, and the invitation counts as expired from the UTC day after
        /// its expiry date.
        /// </summary>
        public bool PeerInvitationIsExpired(int userId)
        {
            if (!IsSetTempPasswordForPeer(userId))
                return false;

            var peerInvitation = GetPeerInvitationByUserId(userId);

            if (peerInvitation == null)
            {
                throw new ObjectNotFoundException($"Invitation for user {userId} not found");
            }

            return peerInvitation.ExpiredCode < DateTime.UtcNow.Date;

        }

        /// <summary>
        /// Returns false when the invited flag is not set; otherwise a missing row throws, and the
        /// row's expiry is compared with today's UTC date.
        /// </summary>
        public bool UserInvitationIsExpired(int userId)
        {
            if (!IsUserInvited(userId))
                return false;

            using (var db = CreateDbContext())
            {
                var invitation = db.UserInvitations.FirstOrDefault(i => i.UserId == userId);

                if (invitation == null)
                {
                    throw new ObjectNotFoundException($"Invitation for user {userId} not found");
                }

                return invitation.ExpiredCode < DateTime.UtcNow.Date;
            }

        }

        public bool CanReinvitePeer(int peerId)
        {
            _taskManager.Value.StartTask("USER", "CAN_REINVITE_PEER", peerId);

            try
            {
                // A peer can be re-invited only while both the invitation row and the
                // temporary-password flag exist.
                return GetPeerInvitationByUserId(peerId) != null && IsSetTempPasswordForPeer(peerId);

            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        private bool IsSetTempPasswordForPeer(int peerId)
        {
            var sttingValue = GetUserSettings(peerId, UserSettings.PEER_SET_TEMP_PASSWORD)[UserSettings.PEER_SET_TEMP_PASSWORD];
            return !string.IsNullOrEmpty(sttingValue);
        }

        private bool IsUserInvited(int userId)
        {
            var sttingValue = GetUserSettings(userId, UserSettings.USER_INVITATION_SENT)[UserSettings.USER_INVITATION_SENT];
            return !string.IsNullOrEmpty(sttingValue);
        }

        #endregion
        #region Mail Templates

        /// <summary>
        /// Reads the CSS value from the user's own global mail template settings, with the user as
        /// their own acting id.
        /// </summary>
        public string GetUserGlobalMailCSSSettings(int userId)
        {
            UserSettings userSettings = GetUserSettings(userId, userId, UserSettings.GLOBAL_MAIL_TEMPLATE_CSS);
            if (userSettings == null)
            {
                return null;
            }

            return userSettings["CSS"];

        }

        public string GetDefaultMailTemplateSubject(string name)
        {
            return Utils.GetEmbededResource(mailTemplateresourceName + name + ".subject");
        }

        /// <summary>
        /// Uses the user's stored template when it has an HtmlBody; otherwise every field falls
        /// back to embedded defaults. A userId of 0 or less goes straight to the defaults.
        /// </summary>
        public MailTemplateItem GetMailTemplate(int userId, string name)
        {
            MailTemplateItem result = new MailTemplateItem();
            result.Name = name;

            // from the user context
            UserSettings settings = null;
            if (userId > 0)
            {
                settings = GetUserSettings(userId, name);
            }

            // if found
            if (settings != null && settings["HtmlBody"] != null)
            {
                string enableLetter = settings["EnableLetter"];
                // A missing EnableLetter counts as enabled; otherwise "1" or any value that
                // ParseBool reads as true enables the letter.
                result.Enable = enableLetter == null || enableLetter == "1" || Utils.ParseBool(enableLetter, false);
                result.Subject = settings["Subject"];
                result.From = settings["From"];
                result.To = settings["To"];
                result.CC = settings["CC"];
                result.HtmlBody = settings["HtmlBody"];
                result.TextBody = settings["TextBody"];
                result.SmsBody = settings["SmsBody"];
                result.Priority = MailPriority.Normal;
                if (!string.IsNullOrEmpty(settings["Priority"]))
                {
                    // The stored priority name is parsed without regard to case; an empty value
                    // leaves Normal.
                    result.Priority = (MailPriority)Enum.Parse(typeof(MailPriority), settings["Priority"], true);
                }


                // NoitificationDays falls back to 0 when missing or unparsable, which turns off
                // the notification-day gate in SendPeerPasswordExpirationEmail.
                result.NoitificationDays = Utils.ParseInt(settings["NoitificationDays"], 0);
                result.ResellerEnable = Utils.ParseBool(settings["EnableReseller"], false);

                result.NoChangesHtmlBody = settings["NoChangesHtmlBody"];
                result.NoChangesTextBody = settings["NoChangesTextBody"];
                result.AipLabelId = settings["AipLabelId"];
            }
            else
            {
                // from the defaults
                result.Enable = true;
                // Defaults are loaded from embedded resources named after the template, with
                // enable on, normal priority and no notification days.
                result.Subject = GetDefaultMailTemplateSubject(name);
                result.From = "support@HostingCompany.com";
                result.CC = "";
                result.HtmlBody = Utils.GetEmbededResource(mailTemplateresourceName + name + ".html");
                result.TextBody = Utils.GetEmbededResource(mailTemplateresourceName + name + ".txt");
                result.SmsBody = Utils.GetEmbededResource(mailTemplateresourceName + name + ".sms");
                result.NoChangesHtmlBody = Utils.GetEmbededResource(mailTemplateresourceName + name + mailTemplateNoChanges + ".html");
                result.NoChangesTextBody = Utils.GetEmbededResource(mailTemplateresourceName + name + mailTemplateNoChanges + ".txt");
                result.Priority = MailPriority.Normal;
                result.NoitificationDays = 0;
                result.ResellerEnable = false;
            }

            return result;
        }

        /// <summary>
        /// Returns the template as the user's owner has it set up, or null when the user is not
        /// visible to the caller.
        /// </summary>
        public MailTemplateItem GetDefaultMailTemplate(int userId, string name)
        {
            // from the user owner context
            UserInfoInternal user = GetUser(userId);
            if (user == null)
            {
                return null;
            }

            return GetMailTemplate(user.OwnerId, name);
        }

        public int SetMailTemplate(int userId, MailTemplateItem template)
        {
            UserSettings settings = new UserSettings();
            settings.UserId = userId;
            settings.SettingsName = template.Name;
            // Enable is stored with bool.ToString as True or False, which GetMailTemplate reads
            // back through ParseBool.
            settings["EnableLetter"] = template.Enable.ToString();
            settings["Subject"] = template.Subject;
            settings["From"] = template.From;
            if (!string.IsNullOrEmpty(template.To))
            {
                settings["To"] = template.To;
            }
            settings["CC"] = template.CC;
            settings["HtmlBody"] = template.HtmlBody;
            settings["TextBody"] = template.TextBody;
            if (!string.IsNullOrEmpty(template.SmsBody))
            {
                settings["SmsBody"] = template.SmsBody;
            }
            settings["Priority"] = template.Priority.ToString();
            settings["AipLabelId"] = template.AipLabelId;
            // Optional fields are written only when set, so an unset value is absent and reads
            // back as its default.
            if (template.NoitificationDays > 0)
            {
                settings["NoitificationDays"] = template.NoitificationDays.ToString();
            }
            if (template.ResellerEnable)
            {
                settings["EnableReseller"] = template.ResellerEnable.ToString();
            }
            return UpdateUserSettings(settings);
        }

        /// <summary>
        /// Returns -101 when the model has no user, otherwise the mail helper's result.
        /// </summary>
        public int SendAccountSelfCreatedLetter(int userId)
        {
            var model = AccountSelfCreatedLetterExtension.GetModel(userId, true, this);
            if (model.User == null)
            {
                return -101;
            }

            return SendAccountSelfCreatedLetters(userId, MailTemplateName.AccountSelfCreatedLetter, model, model.User, model.User.Email);
        }

        public int SendAccountSelfCreatedApproveLetter(int userId, string baseApproveUrl)
        {
            var uri = new Uri(baseApproveUrl);
            var adminUser = GetUser(systemPackageId);

            // The invite base URL keeps the scheme, host and path of the approve URL and adds the
            // login page and invite query parameter.
            var inviteBaseUrl = uri.Scheme + "://" + uri.Authority + uri.AbsolutePath + "?pid=Login&invite=";

            // The approve key is the encrypted, URL-encoded "userId,inviteBaseUrl" pair that
            // InviteUser later decrypts and splits on commas.
            string code = HttpUtility.UrlEncode(CryptoUtils.Encrypt(string.Format("{0},{1}", userId, inviteBaseUrl), _systemController));

            // The approve link points at the customers approve API on the same host and carries
            // the key.
            var approveUrl = uri.Scheme + "://" + uri.Authority + "/api/Customers/Approve?key=" + code;


            var model = AccountSelfCreatedApproveLetterExtension.GetModel(userId, baseApproveUrl, approveUrl, this);
            if (model.User == null)
            {
                return -101;
            }

            // The approval letter goes to the email of account systemPackageId, not to the new
            // user.
            return SendAccountSelfCreatedLetters(userId, MailTemplateName.AccountSelfCreatedApproveLetter, model,
                model.User, adminUser.Email);
        }

        public int SendAccountSelfCreatedInviteLetter(int userId, string inviteUrl)
        {
            var model = AccountSelfCreatedInviteLetterExtension.GetModel(userId, inviteUrl, this);
            if (model.User == null)
            {
                return -101;
            }

            return SendAccountSelfCreatedLetters(userId, MailTemplateName.AccountSelfCreatedInviteLetter, model, model.User,
                model.User.Email);
        }

        public int SendAccountSelfCreatedRejectionLetter(int userId, string reason)
        {
            var model = AccountSelfCreatedRejectionLetterExtension.GetModel(userId, true, reason, this);
            if (model.User == null)
            {
                return -101;
            }

            return SendAccountSelfCreatedLetters(userId, MailTemplateName.AccountSelfCreatedRejectionLetter, model, model.User,
                model.User.Email);
        }

        /// <summary>
        /// Shared by the self-created letters: the template and CSS come from userId, the body type
        /// from the user's HtmlMail flag, and the mail helper's result is returned.
        /// </summary>
        private int SendAccountSelfCreatedLetters(int userId, string mailTemplateCode, StatementModel model,
            UserInfoInternal user, string email)
        {
            MailTemplateItem template = GetMailTemplate(userId, mailTemplateCode);

            string from = template.From;
            string cc = template.CC;
            string subject = template.Subject;
            string body = user.HtmlMail ? template.HtmlBody : template.TextBody;
            bool isHtml = user.HtmlMail;
            MailPriority priority = template.Priority;

            string to = email;

            TemplateHashtable hashtable = model.GetTemplateHashtable(this, _organizationController.Value);

            subject = _packageController.Value.EvaluateTemplate(subject, hashtable);
            body = _packageController.Value.EvaluateTemplate(body, hashtable);

            _taskManager.Value.WriteParameter("to", to);
            _taskManager.Value.WriteParameter("subject", subject);

            return _mailHelper.Value.SendMessage(from, to, cc, subject, body, GetUserGlobalMailCSSSettings(userId), priority, isHtml);
        }

        #endregion

        #region User Manual

        /// <summary>
        /// Returns null when the peer has no password policy, DateTime.MaxValue when the
        /// never-expires setting is true, and otherwise the last change plus the policy age. A
        /// password changed on day D with a 90-day age expires on day D plus 90.
        /// </summary>
        public DateTime? GetPeerExpirationPasswordDate(int peerId)
        {
            _taskManager.Value.StartTask("USER", "GET_PEER_EXPIRATION_PASSWORD_DATE");
            _taskManager.Value.WriteParameter("PEER_ID", peerId);
            try
            {
                var cyneDexPolicySettings = GetUserSettings(peerId, UserSettings.CYNEDEX_POLICY);

                int maxPasswordAge = -1;
                if (string.IsNullOrEmpty(cyneDexPolicySettings[UserSettings.PASSWORD_POLICY]))
                {
                    return null;
                }

                var userPolicy = cyneDexPolicySettings[UserSettings.PASSWORD_POLICY];
                try
                {
                    // A missing part 13 leaves -1, which gives a date one day before the last
                    // change.
                    maxPasswordAge = Utils.GetPartsValueSafe(userPolicy.Split(';'), 13, -1);
                }
                catch (Exception ex)
                {
                    _taskManager.Value.WriteError(ex, "Error getting Password Policy from TalleRex Policy");
                }

                var passwordNeverExpiresSettings = GetUserSettings(peerId, UserSettings.PASSWORD_NEVER_EXPIRES);
                if (passwordNeverExpiresSettings?.SettingsArray != null && passwordNeverExpiresSettings.GetBool(UserSettings.PASSWORD_NEVER_EXPIRES))
                {
                    return DateTime.MaxValue;
                }

                // Null is also returned when the peer is not visible to the caller or has no
                // recorded change date.
                return GetUser(peerId)?.PasswordChanged?.AddDays(maxPasswordAge);

            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Errors are attached to the returned result instead of being thrown. The peer gets a new
        /// random password without a change notice, the temporary-password flag is set, and a reset
        /// link is sent by email or SMS to contactTo.
        /// </summary>
        public Core.Common.ResultObjects.ResultObject SendPeerResetNotification(int peerId, string reason, string contactTo, bool sendAsEmail, string baseUrl)
        {
            var result = _taskManager.Value.StartResultTask<Core.Common.ResultObjects.ResultObject>("USER", "SEND_PEER_RESET_PASSWORD_NOTIFICATION");
            _taskManager.Value.WriteParameter("PEER_ID", peerId);
            _taskManager.Value.WriteParameter("REASON", reason);
            _taskManager.Value.WriteParameter("CONTACT_TO", contactTo);
            _taskManager.Value.WriteParameter("SEND_AS_EMAIL", sendAsEmail);
            try
            {
                var peer = GetUser(peerId);
                if (peer == null)
                {
                    throw new ObjectNotFoundException($"Peer with id = {peerId} not found.");
                }

                // The return code of ChangeUserPassword is not checked, so a rejected password
                // still leads to a reset link being sent.
                var userNewPassword = GeneratePassword();
                ChangeUserPassword(peerId, userNewPassword, sendEmail: false);
                UpdatePeerPasswordSetting(peer.UserId, "true");

                var userResetUrl = GeneratePeerResetUrl(baseUrl, peer.UserName, userNewPassword);

                if (sendAsEmail)
                {
                    SendUserNotificationEmail(peer, reason, contactTo, userResetUrl);
                }
                else
                {
                    SendUserNotificationSms(peer, reason, contactTo, userResetUrl);
                }

            }
            catch (Exception ex)
            {
                // The task is completed with the result so the error is recorded on it, and the
                // same result is returned carrying the error.
                _taskManager.Value.WriteError(ex);
                _taskManager.Value.CompleteResultTask(result);
                result.AddError("", ex);
                return result;
            }

            _taskManager.Value.CompleteResultTask();
            return result;
        }
        /// <summary>
        /// Uses the template of account systemPackageId, so every reset notice shares the
        /// system-wide wording.
        /// </summary>
        private void SendUserNotificationEmail(UserInfo user, string reason, string mailTo, string resetUrl)
        {
            var template = GetMailTemplate(systemPackageId, MailTemplateName.UserPeerPasswordResetLetter);

            var from = template.From;
            var subject = template.Subject;
            bool htmlContent = user.HtmlMail;
            var htmlBody = htmlContent ? template.HtmlBody : template.TextBody;

            var templateHashtable = new UserPasswordLetter
            {
                PasswordResetLink = resetUrl,
                ShowPasswordResetLink = true
            }.GetTemplateHashtable(this, _organizationController.Value);

            templateHashtable.AddProviderTitle(user.Id);
            templateHashtable.AddLogoUrl(user.Id);

            templateHashtable["user"] = user;

            htmlBody = _packageController.Value.EvaluateTemplate(htmlBody, templateHashtable);

            // A non-zero result from the mail helper becomes an exception, which
            // SendPeerResetNotification attaches to its result.
            var ret = _mailHelper.Value.SendMessage(from, mailTo, subject, htmlBody, GetUserGlobalMailCSSSettings(user.Id), htmlContent);

            if (ret != 0)
            {
                throw new Exception($"Send email finished with error. Error code - {ret}");
            }

        }

        /// <summary>
        /// The encrypted "username&amp;password&amp;peerreset" string is URL-encoded and appended
        /// to the base URL.
        /// </summary>
        private string GeneratePeerResetUrl(string baseUrl, string userName, string userPassword)
        {
            string encryptedCrentials = HttpUtility.UrlEncode(CryptoUtils.Encrypt(userName + "&" + userPassword + "&peerreset", _systemController));
            var url = baseUrl + encryptedCrentials;

            return url;
        }

        private void SendUserNotificationSms(UserInfo user, string reason, string phoneTo, string resetUrl)
        {

            string templateBody = GetMailTemplate(systemPackageId, MailTemplateName.UserPeerPasswordResetLetter).SmsBody;

            TemplateHashtable templateHashtable = new UserPasswordLetter
            {
                PasswordResetLink = resetUrl,
            }.GetTemplateHashtable(this, _organizationController.Value);

            templateHashtable["user"] = user;
            templateHashtable.AddProviderTitle(user.Id);
            templateHashtable.AddLogoUrl(user.Id);

            templateBody = _packageController.Value.EvaluateTemplate(templateBody, templateHashtable);

            // The user's country is passed only when the target number is the user's own secondary
            // phone; for any other number it is null.
            MessageResource message = _organizationController.Value.SendSms(phoneTo, templateBody,
                phoneTo == user.SecondaryPhone ? user.Country : null);

            if (message.Status == MessageResource.StatusEnum.Failed || message.Status == MessageResource.StatusEnum.Undelivered)
            {
                if (!string.IsNullOrEmpty(message.ErrorMessage))
                {
                    throw new Exception(message.ErrorMessage);
                }
                throw new Exception("Unknown exception from Twilio.Rest.Api.V2010.Account.MessageResource.Create." + $" Status - {message.Status}." + $" ErrorCode - {message.ErrorCode}.");
            }
        }
        #endregion

        #region External Login Settings
        public string GetExternalLoginIdentity(ExternalLoginType type, int userId)
        {
            return this._dataProvider.Value.GetUserExternalLoginIdentity(type, userId);
        }

        public bool AnyExternalLoginIdentity(int userId)
        {
            return this._dataProvider.Value.AnyExternalLoginIdentity(userId);
        }

        public void AssociateExternalLogin(ExternalLoginType type, int userId, string identity)
        {
            // A user can link an external identity only to their own account; any other id is
            // refused with access denied.
            if (userId != this._securityContext.Value.User.UserId)
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_USER_ACCESS_DENIED);

            this._dataProvider.Value.AssociateUserExternalLogin(type, userId, identity);
        }

        public void DissociateExternalLogin(ExternalLoginType type, int userId)
        {
            // Same own-account rule as AssociateExternalLogin.
            if (userId != this._securityContext.Value.User.UserId)
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_USER_ACCESS_DENIED);

            this._dataProvider.Value.DissociateUserExternalLogin(type, userId);
        }

        public UserInfo GetUserInfoByExternalIdentity(ExternalLoginType type, string identity)
        {
            // Returns null when no account is linked to the identity. The account is then loaded
            // through the internal lookup, with no acting user, and returned with its password
            // hash.
            var userId = this._dataProvider.Value.GetUserIdByByExternalIdentity(type, identity);

            if (userId == null)
                return null;

            var user = GetUser(_dataProvider.Value.GetUserByIdInternally(userId.Value));

            return new UserInfo(user)
            {
                PasswordHash = user.Password
            };
        }

        #endregion

        public void UserLoginError(string message)
        {
            // Only opens a task to record the message as an error and closes it again.
            _taskManager.Value.StartTask("USER", "UserLoginError");
            try
            {
                _taskManager.Value.WriteError(message);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// True only when the tables exist and the database version is above the
        /// DbVersionInclude2000Numbers threshold.
        /// </summary>
        public bool AreTablesCreated()
        {
            try
            {
                return _dataProvider.Value.AreTablesCreated() && _dataProvider.Value.GetDatabaseVersion() > CoreVersion.DbVersionInclude2000Numbers;
            }
            catch (Exception ex)
            {
                // A failed check is written to the Windows Application event log and reported as
                // false.
                using (EventLog log = new EventLog("Application"))
                {
                    log.Source = "Application";
                    log.WriteEntry($"TalleRex error - AreTablesCreated. Can't connect to DB to understand the tables are created. Error: {ex.Message}.", EventLogEntryType.Error);
                }

                return false;
            }
        }
    }
}
