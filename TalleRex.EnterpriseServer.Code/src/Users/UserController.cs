using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Documentation.Certificate;
using TalleRex.EnterpriseServer.Code.Documentation.Gallery;
using TalleRex.EnterpriseServer.Code.Documentation.Notes;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.PublicLinks;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.Users;

/// <summary>
/// User accounts, peers, their settings, passwords, roles, invitations and notifications
/// (the instance form of the old static UserController).
/// </summary>
public partial class UserController : IUserController
{
    private const string UserTaskSource = "USER";

    private readonly SecurityContext _securityContext;

    private readonly IDataProvider _dataProvider;

    private readonly ITaskManager _taskManager;

    private readonly IDbContextFactory _dbContextFactory;

    private readonly IMemoryCache _memoryCache;

    private readonly Defer<IPackageController> _packageController;

    private readonly Defer<ISystemController> _systemController;

    private readonly Defer<IMailHelper> _mailHelper;

    private readonly Defer<IEcommerceController> _ecommerceController;

    private readonly Defer<IOrganizationController> _organizationController;

    private readonly Defer<IServerController> _serverController;

    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;

    private readonly Defer<IExchangeServerController> _exchangeServerController;

    private readonly Defer<ISchedulerController> _schedulerController;

    private readonly Defer<IBackgroundController> _backgroundController;

    // What UserAsyncWorker needs to delete a user with all it holds.
    private readonly ApiEnviromentHelper _apiEnviromentHelper;

    private readonly EcommerceDataProvider _ecommerceDataProvider;

    private readonly Defer<IFilesController> _filesController;

    private readonly Defer<IOrganizationFoldersManager> _spaceFoldersManager;

    private readonly Defer<IPasswordsController> _passwordsController;

    private readonly Defer<ICertificatesController> _certificatesController;

    private readonly Defer<INotesController> _notesController;

    private readonly Defer<IGalleryService> _galleryService;

    private readonly Defer<IEmailSecurityController> _emailSecurityController;

    private readonly Defer<IPublicLinksController> _publicLinksController;

    public UserController(SecurityContext securityContext, IDataProvider dataProvider, ITaskManager taskManager, IDbContextFactory dbContextFactory, IMemoryCache memoryCache, Defer<IPackageController> packageController, Defer<ISystemController> systemController, Defer<IMailHelper> mailHelper, Defer<IEcommerceController> ecommerceController, Defer<IOrganizationController> organizationController, Defer<IServerController> serverController, Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController, Defer<IExchangeServerController> exchangeServerController, Defer<ISchedulerController> schedulerController, Defer<IBackgroundController> backgroundController, ApiEnviromentHelper apiEnviromentHelper, EcommerceDataProvider ecommerceDataProvider, Defer<IFilesController> filesController, Defer<IOrganizationFoldersManager> spaceFoldersManager, Defer<IPasswordsController> passwordsController, Defer<ICertificatesController> certificatesController, Defer<INotesController> notesController, Defer<IGalleryService> galleryService, Defer<IEmailSecurityController> emailSecurityController, Defer<IPublicLinksController> publicLinksController)
    {
        _securityContext = securityContext;
        _dataProvider = dataProvider;
        _taskManager = taskManager;
        _dbContextFactory = dbContextFactory;
        _memoryCache = memoryCache;
        _packageController = packageController;
        _systemController = systemController;
        _mailHelper = mailHelper;
        _ecommerceController = ecommerceController;
        _organizationController = organizationController;
        _serverController = serverController;
        _microsoftOnlineServicesController = microsoftOnlineServicesController;
        _exchangeServerController = exchangeServerController;
        _schedulerController = schedulerController;
        _backgroundController = backgroundController;
        _apiEnviromentHelper = apiEnviromentHelper;
        _ecommerceDataProvider = ecommerceDataProvider;
        _filesController = filesController;
        _spaceFoldersManager = spaceFoldersManager;
        _passwordsController = passwordsController;
        _certificatesController = certificatesController;
        _notesController = notesController;
        _galleryService = galleryService;
        _emailSecurityController = emailSecurityController;
        _publicLinksController = publicLinksController;
    }

    public bool UserExists(string username)
    {
        return GetUserInternally(username) != null;
    }

    public string GetUsernameById(int userId)
    {
        return GetUserInternally(userId)?.Username;
    }

    public int? GetUserOwnerById(int userId)
    {
        return GetUserInternally(userId)?.OwnerId;
    }

    public UserInfoInternal GetUserByUsernameInternally(string username)
    {
        return GetUser(_dataProvider.GetUserByUsernameInternally(username));
    }

    public UserInfoInternal GetUserInternally(int userId)
    {
        return GetUser(_dataProvider.GetUserByIdInternally(userId));
    }

    public UserInfoInternal GetUserInternally(string username)
    {
        return GetUser(_dataProvider.GetUserByUsernameInternally(username));
    }

    public bool HasAccessToUser(int userId)
    {
        return _securityContext.HasAccessToUserId(userId);
    }

    public TinyUser GetTinyUser(int userId)
    {
        UserInfoInternal user = GetUser(userId);
        return user == null ? null : new TinyUser { UserId = user.UserId, Role = user.Role, UserName = user.Username, IsPeer = user.IsPeer };
    }

    public UserInfoInternal GetUser(int userId)
    {
        return GetUser(_dataProvider.GetUserById(_securityContext.User.UserId, userId));
    }

    public UserInfoInternal GetCurrentLoggedPeer()
    {
        int peerId = _securityContext.User.UserId;
        return GetUser(_dataProvider.GetUserById(peerId, peerId));
    }

    public UserInfoInternal GetUser(string username)
    {
        return GetUser(_dataProvider.GetUserByUsername(_securityContext.User.UserId, username));
    }

    public UserInfoInternal GetUserByEmail(string email, string apiKey)
    {
        if (string.IsNullOrEmpty(apiKey))
        {
            throw new Exception("Api Key is null");
        }

        return _securityContext.ExecuteBehalf(SecurityContext.AdminId, () =>
        {
            UserSettings settings = GetUserSettings(SecurityContext.AdminId, SecurityContext.AdminId, UserSettings.BOT_POLICY);
            if (settings == null || settings[UserSettings.BOT_POLICY_API_KEY] != apiKey)
            {
                throw new Exception("There is no settings with the specified Api Key");
            }

            return GetUser(_dataProvider.GetUserByEmail(_securityContext.User.UserId, email));
        });
    }

    public UserInfoInternal GetUser(IDataReader reader)
    {
        UserInfoInternal user = ObjectUtils.FillObjectFromDataReader<UserInfoInternal>(reader);
        if (user != null)
        {
            // An unsalted password is a stored (encrypted) one of the older form.
            if (string.IsNullOrEmpty(user.Salt))
            {
                user.Password = CryptoUtils.Decrypt(user.Password, _systemController.Value);
            }

            user.ScreenConnectPassword = CryptoUtils.Decrypt(user.ScreenConnectPassword, _systemController.Value);
        }

        return user;
    }

    public List<UserInfo> GetUserAllParentsInternal(int userId)
    {
        DataSet ds = _dataProvider.GetUserParents(SecurityContext.AdminId, userId);
        return ObjectUtils.CreateListFromDataSet<UserInfo>(ds);
    }

    public List<TinyUser> GetUserParents(int userId)
    {
        DataSet ds = _dataProvider.GetUserParents(_securityContext.User.UserId, userId);
        return ObjectUtils.CreateListFromDataSet<UserInfo>(ds)
            .Select(u => new TinyUser { UserId = u.UserId, Role = u.Role, UserName = u.Username, IsPeer = u.IsPeer })
            .ToList();
    }

    public List<UserInfo> GetUsers(int userId, bool recursive, bool includePeers = false, bool includeChildCustomers = false)
    {
        DataSet ds = GetRawUsers(userId, recursive, includePeers, includeChildCustomers);
        return ObjectUtils.CreateListFromDataSet<UserInfo>(ds);
    }

    public int GetUsersCount(int userId, UserRole userRole)
    {
        return GetUsers(userId, true).Count(u => u.Role == userRole);
    }

    public int GetPeersCount(int userId)
    {
        return GetUserPeers(userId).Count;
    }

    public DataSet GetUsersPaged(int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows)
    {
        return _dataProvider.GetUsersPaged(_securityContext.User.UserId, userId, filterColumn, filterValue, statusId, roleId, sortColumn, startRow, maximumRows, false);
    }

    public DataSet GetUsersPagedRecursive(int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows)
    {
        return _dataProvider.GetUsersPaged(_securityContext.User.UserId, userId, filterColumn, filterValue, statusId, roleId, sortColumn, startRow, maximumRows, true);
    }

    public DataSet GetUsersSummary(int userId)
    {
        return _dataProvider.GetUsersSummary(_securityContext.User.UserId, userId);
    }

    public DataSet GetCurrentEffectiveUsersSummary()
    {
        return GetUsersSummary(_securityContext.User.EffectiveUserId);
    }

    public DataSet GetUserDomainsPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        return _dataProvider.GetUserDomainsPaged(_securityContext.User.UserId, userId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
    }

    public List<UserInfo> GetUserPeers(int userId)
    {
        return ObjectUtils.CreateListFromDataSet<UserInfo>(GetRawUserPeers(userId));
    }

    public UserPeerLocationsInfo GetUserPeerLocations(int userId)
    {
        return _dataProvider.SelectUserPeerLocations(userId);
    }

    public DataSet GetRawUserPeers(int userId)
    {
        return _dataProvider.GetUserPeers(_securityContext.User.UserId, userId);
    }

    public DataSet GetRawUsers(int ownerId, bool recursive, bool includePeers = false, bool includeChildCustomers = false)
    {
        DataSet ds = _dataProvider.GetUsers(_securityContext.User.UserId, ownerId, recursive, includePeers);
        if (!recursive && includeChildCustomers && ds.Tables.Count > 0)
        {
            // Customers of the owner's customers join the direct ones (one level below each).
            DataTable table = ds.Tables[0];
            bool hasPeerColumn = table.Columns.Contains("IsPeer");
            foreach (DataRow row in table.Select().Where(r => !hasPeerColumn || !Convert.ToBoolean(r["IsPeer"])).ToArray())
            {
                DataSet children = _dataProvider.GetUsers(_securityContext.User.UserId, Convert.ToInt32(row["UserID"]), false, includePeers);
                if (children.Tables.Count > 0)
                {
                    table.Merge(children.Tables[0]);
                }
            }
        }

        return ds;
    }

    public DataSet GetResellers()
    {
        return _dataProvider.GetResellers();
    }

    public int AddUser(UserInfo user, bool sendLetter, string password, bool isSelfCreatedUser = false, string baseApproveUrl = null)
    {
        string regex = @"[\\/:*?<>|""]+";

        if (string.IsNullOrEmpty(user.Username))
            return BusinessErrorCodes.ERROR_USER_SPECIFY_USERNAME;

        if (Regex.IsMatch(user.Username, regex))
            return BusinessErrorCodes.ERROR_USER_SPECIFY_USERNAME;

        if (UserExists(user.Username))
            return BusinessErrorCodes.ERROR_USER_ALREADY_EXISTS;

        // Only an administrator creates administrators.
        if (!isSelfCreatedUser && !_securityContext.IsAdministrator && user.Role == UserRole.Administrator)
            user.Role = UserRole.User;

        if (user.Role == UserRole.User)
            user.EcommerceEnabled = false;

        using (_taskManager.StartTask(UserTaskSource, "ADD", user.Username))
        {
            try
            {
                password ??= GeneratePassword();
                var pwdHash = CryptoUtils.CreatePasswordHash(password, _systemController.Value.GetPasswordHashLength());

                string encryptedPwd = CryptoUtils.Encrypt(user.ScreenConnectPassword, _systemController.Value);

                int userId = _dataProvider.AddUser(
                    _securityContext.User.UserId,
                    user.OwnerId,
                    user.RoleId,
                    user.StatusId,
                    user.SubscriberNumber,
                    user.LoginStatusId,
                    user.IsPeer,
                    user.PeerRoleId,
                    user.Comments,
                    user.Username.Trim(),
                    pwdHash.PasswordHash,
                    pwdHash.Salt,
                    user.FirstName,
                    user.LastName,
                    user.Email,
                    user.SecondaryEmail,
                    user.Address,
                    user.City,
                    user.Country,
                    user.State,
                    user.Zip,
                    user.PrimaryPhone,
                    user.SecondaryPhone,
                    user.Fax,
                    user.HtmlMail,
                    user.CompanyName,
                    user.EcommerceEnabled,
                    user.ScreenConnectUserName,
                    encryptedPwd,
                    user.PhotoFileId,
                    user.ThumbnailFileId,
                    user.RequireExternalLogin,
                    isSelfCreatedUser);

                if (userId == -1)
                {
                    _taskManager.WriteWarning("Account with such username already exists");
                    return BusinessErrorCodes.ERROR_USER_ALREADY_EXISTS;
                }

                // The two-factor provider is not among AddUser's columns; a self-created user
                // brings one, written by an update.
                if (isSelfCreatedUser && !string.IsNullOrEmpty(user.TwoFactorProvider))
                {
                    user.UserId = userId;
                    UpdateUserInternal(user, false);
                }

                if (user.HasEnforcedPolicy)
                {
                    int pwdHistoryCount = GetPasswordHistoryCount(userId);
                    if (pwdHistoryCount > 0)
                    {
                        _dataProvider.AddUserPasswordToHistory(_securityContext.User.UserId, userId, pwdHistoryCount, pwdHash.PasswordHash, pwdHash.Salt);
                    }
                }

                _taskManager.ItemId = userId;
                _taskManager.UpdateParam("SendLetter", sendLetter);
                _taskManager.UpdateParam("SelfCreatedUser", isSelfCreatedUser);
                _taskManager.UpdateParam("BaseApproveUrl", baseApproveUrl ?? "");

                return userId;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public void RemoveNeedApprovingForUser(int userId)
    {
        _dataProvider.RemoveNeedApprovingForUser(userId);
    }

    public string GeneratePassword()
    {
        string allowableChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!=";
        char[] chars = new char[25];

        for (int i = 0; i < 25; i++)
            chars[i] = allowableChars[RandomNumberGenerator.GetInt32(allowableChars.Length)];

        return new string(chars);
    }

    public int UpdateUser(UserInfo user, bool withPamGroups)
    {
        return UpdateUser(null, user, withPamGroups);
    }

    public int UpdateUserAsync(string taskId, UserInfo user, bool withPamGroups)
    {
        int actorId = _securityContext.User.UserId;
        _taskManager.CreateSubThread(() => _securityContext.ExecuteBehalf(actorId, () => UpdateUser(taskId, user, withPamGroups)));
        return 0;
    }

    public int UpdateUser(string taskId, UserInfo user, bool withPamGroups)
    {
        using (_taskManager.StartTask(taskId, UserTaskSource, "UPDATE", user.Username, user.UserId))
        {
            try
            {
                UserInfo internalUser = GetUser(user.UserId);

                // A reseller that owns users can not be turned into a user.
                if (internalUser.RoleId == (int)UserRole.Reseller && user.RoleId == (int)UserRole.User)
                {
                    if (GetUsers(internalUser.UserId, false).Count > 0)
                        return BusinessErrorCodes.ERROR_RESELLER_DELETE_HAS_USERS;
                }

                if (!_securityContext.IsAdministrator && user.Role == UserRole.Administrator)
                    throw new Exception("Only Administrators could could set Role = Administrator for user");

                if (user.Role == UserRole.User)
                    user.EcommerceEnabled = false;

                var caller = _securityContext.User;
                var relation = UserUpdatePolicy.GetRelation(caller.UserId, caller.IsPeer, caller.OwnerId, user.UserId);
                bool updatePamGroups = UserUpdatePolicy.Apply(user, internalUser, relation, withPamGroups);

                UpdateUserInternal(user, updatePamGroups);

                return 0;
            }
            catch (ThreadInterruptedException ex)
            {
                _taskManager.WriteError(ex, "The process has been terminated by the user.");
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int MoveUser(int userId, int newOwnerId)
    {
        using (_taskManager.StartTask(UserTaskSource, "MOVE", userId))
        {
            try
            {
                UserInfo user = GetUser(userId);
                UserInfo newOwner = GetUser(newOwnerId);
                if (user == null || newOwner == null)
                    return BusinessErrorCodes.ERROR_USER_NOT_FOUND;

                // A user can not become a customer of itself or of one of its own customers.
                if (userId == newOwnerId || GetUserAllParentsInternal(newOwnerId).Any(p => p.UserId == userId))
                    return BusinessErrorCodes.ERROR_NO_ACCESS_RIGHTS;

                _taskManager.WriteParameter("NEW_OWNER_ID", newOwnerId);
                user.OwnerId = newOwnerId;
                UpdateUserInternal(user, false);

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int SetUserPeerLocations(UserPeerLocationsInfo info)
    {
        _dataProvider.UpdateUserPeerLocations(info);
        return 0;
    }

    public void UpdateUserInternal(UserInfo user, bool withPamGroups)
    {
        _dataProvider.UpdateUser(_securityContext.User.UserId,
            user.UserId,
            user.RoleId,
            user.StatusId,
            user.SubscriberNumber,
            user.LoginStatusId,
            user.IsPeer,
            user.PeerRoleId,
            user.Comments,
            user.FirstName,
            user.LastName,
            user.Email,
            user.SecondaryEmail,
            user.Address,
            user.City,
            user.Country,
            user.State,
            user.Zip,
            user.PrimaryPhone,
            user.SecondaryPhone,
            user.Fax,
            user.HtmlMail,
            user.CompanyName,
            user.EcommerceEnabled,
            user.AdditionalParams,
            user.TwoFactorProvider,
            user.ScreenConnectUserName,
            CryptoUtils.Encrypt(user.ScreenConnectPassword, _systemController.Value),
            user.PhotoFileId,
            user.ThumbnailFileId,
            user.OwnerId,
            user.RequireExternalLogin,
            user.PAMIdentity,
            user.ConnectWiseCompanyId,
            user.RequireAuthorizationForSendingPasswords,
            user.UseDocNotesInAI);

        if (withPamGroups)
        {
            UpdatePamIdentity(user);
        }

        _ecommerceController.Value.UpdateCustomerProfileIfNecessary(user.UserId);
    }

    public int ChangeUserPassword(int userId, string password, int? actorId = null, bool sendEmail = true)
    {
        UserInfoInternal user = GetUserInternally(userId);

        using (_taskManager.StartTask(UserTaskSource, "CHANGE_PASSWORD", user.Username, user.UserId))
        {
            try
            {
                actorId ??= _securityContext.User.UserId;

                int pwdHistoryCount = 0;
                if (user.HasEnforcedPolicy)
                {
                    pwdHistoryCount = GetPasswordHistoryCount(userId);
                    if (pwdHistoryCount > 0)
                    {
                        var pwdHistory = _dataProvider.GetUserPasswordsHistory(actorId.Value, userId, pwdHistoryCount);
                        if (pwdHistory.Any(p => CryptoUtils.VerifyPassword(password, p.Password, p.Salt, _memoryCache)))
                            return BusinessErrorCodes.ERROR_USER_PASSWORD_HISTORY;
                    }
                }

                var pwdHash = CryptoUtils.CreatePasswordHash(password, _systemController.Value.GetPasswordHashLength());

                _dataProvider.ChangeUserPassword(actorId.Value, userId, pwdHash.PasswordHash, pwdHash.Salt);

                if (user.HasEnforcedPolicy && pwdHistoryCount > 0)
                {
                    _dataProvider.AddUserPasswordToHistory(actorId.Value, userId, pwdHistoryCount, pwdHash.PasswordHash, pwdHash.Salt);
                }

                try
                {
                    if (sendEmail)
                        SendPeerPasswordChangedEmail(user);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, "Can not send notification about password changing");
                }

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int ChangeUserCreatedAndChangedDates(int userId, DateTime? createdDate, DateTime? changedDate, int? actorId = null)
    {
        UserInfoInternal user = GetUserInternally(userId);

        using (_taskManager.StartTask(UserTaskSource, "CHANGE_CREATED_AND_CHANGED_DATES", user.Username, user.UserId))
        {
            try
            {
                _dataProvider.ChangeUserCreatedAndChangedDates(actorId ?? _securityContext.User.UserId, userId, createdDate, changedDate);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int ChangeUserUsername(int userId, string username, int? actorId = null)
    {
        UserInfoInternal user = GetUserInternally(userId);

        using (_taskManager.StartTask(UserTaskSource, "CHANGE_USERNAME", user.Username, user.UserId))
        {
            try
            {
                _dataProvider.ChangeUserUsername(actorId ?? _securityContext.User.UserId, userId, username);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }
}
