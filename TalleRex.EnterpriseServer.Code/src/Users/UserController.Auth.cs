using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;

namespace TalleRex.EnterpriseServer.Code.Users;

// Sign-in checks, second factors, restore codes and password policies.
public partial class UserController
{
    private static readonly object RestoreCodeLock = new object();

    /// <summary>
    /// Restore-code reissues allowed per code life span before the code can no longer be
    /// reissued.
    /// </summary>
    private const int MaxRestoreCodeReissues = 3;

    public int AuthenticateUser(string username, string password, string ip, bool isExternalLogin, bool? twoFactorWasCorrect = null, bool byInviteCode = false)
    {
        using (_taskManager.StartTask(UserTaskSource, "AUTHENTICATE", username))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);
                if (user == null)
                {
                    _taskManager.WriteWarning("Wrong username");
                    return BusinessErrorCodes.ERROR_USER_WRONG_USERNAME;
                }

                if (user.LoginStatus == UserLoginStatus.Disabled)
                {
                    _taskManager.WriteWarning("User disabled");
                    return BusinessErrorCodes.ERROR_USER_ACCOUNT_DISABLED;
                }

                SystemSettings ipFilter = _systemController.Value.GetSystemSettings(SystemSettings.CLIENT_IP_FILTER_SETTINGS);
                if (ipFilter != null && bool.TryParse(ipFilter["ClientIPFilter"], out bool ipFilterEnabled) && ipFilterEnabled)
                {
                    if (!CheckIPAccessRestrictions(user, ip, out bool hasIpEntries) && hasIpEntries)
                    {
                        _taskManager.WriteWarning("Rejected admin IP");
                        return BusinessErrorCodes.ERROR_REJECTED_IP_ADDRESS;
                    }
                }

                string[] policy = GetTalleRexPolicyParts(user.UserId);
                int lockoutFailure = -1;
                int passwordAge = -1;
                if (user.HasEnforcedPolicy)
                {
                    lockoutFailure = UserPasswordPolicyHelper.GetPartsValueSafe(policy, UserPasswordPolicyHelper.LockoutThresholdIndex, -1);
                    int lockoutDuration = UserPasswordPolicyHelper.GetPartsValueSafe(policy, UserPasswordPolicyHelper.LockoutDurationIndex, -1);
                    int lockoutReset = UserPasswordPolicyHelper.GetPartsValueSafe(policy, UserPasswordPolicyHelper.LockoutResetIndex, -1);
                    passwordAge = UserPasswordPolicyHelper.GetPartsValueSafe(policy, UserPasswordPolicyHelper.MaxAgeIndex, -1);

                    _dataProvider.RecalcUserLockout(user.UserId, lockoutDuration, lockoutFailure, lockoutReset);
                    user = GetUserInternally(username);
                }

                if (user.LoginStatus == UserLoginStatus.LockedOut)
                {
                    _taskManager.WriteWarning("User locked out");
                    return BusinessErrorCodes.ERROR_USER_ACCOUNT_LOCKED;
                }

                // A link-code sign-in has been matched against the stored hash already; an
                // external sign-in brings the token issued for it instead of the password.
                if (!byInviteCode && (isExternalLogin || !string.IsNullOrEmpty(user.Password)))
                {
                    if (twoFactorWasCorrect == false || !IsPasswordValid(user, password, isExternalLogin))
                    {
                        if (lockoutFailure >= 0 && user.HasEnforcedPolicy)
                        {
                            _dataProvider.UpdateUserFailedLoginAttempt(user.UserId, lockoutFailure, false);
                        }

                        _taskManager.WriteWarning("Wrong password");
                        return BusinessErrorCodes.ERROR_USER_WRONG_PASSWORD;
                    }
                }

                if (user.HasEnforcedPolicy && passwordAge > 0 && user.PasswordChanged.HasValue)
                {
                    UserSettings neverExpires = GetUserSettings(user.UserId, UserSettings.PASSWORD_NEVER_EXPIRES);
                    bool passwordNeverExpires = neverExpires?.SettingsArray != null && neverExpires.GetBool(UserSettings.PASSWORD_NEVER_EXPIRES);
                    if (user.PasswordChanged.Value.AddDays(passwordAge) < DateTime.Now && !passwordNeverExpires)
                    {
                        return BusinessErrorCodes.ERROR_PASSWORD_EXPIRED;
                    }
                }

                if (user.Status == UserStatus.Cancelled)
                {
                    _taskManager.WriteWarning("Account cancelled");
                    return BusinessErrorCodes.ERROR_USER_ACCOUNT_CANCELLED;
                }

                if (user.Status == UserStatus.Pending)
                {
                    _taskManager.WriteWarning("Account pending");
                    return BusinessErrorCodes.ERROR_USER_ACCOUNT_PENDING;
                }

                // An invited account signs in with its link code only to set its own password.
                if (!byInviteCode)
                {
                    if (user.IsPeer && IsSetTempPasswordForPeer(user.UserId))
                    {
                        return GetPeerInvitationByUserId(user.UserId) == null
                            ? BusinessErrorCodes.ERROR_PEER_INVITATION_IS_NOT_EXIST
                            : BusinessErrorCodes.ERROR_USER_MUST_CHANGE_PASSWORD;
                    }

                    if (IsUserInvited(user.UserId))
                    {
                        if (GetUserInvitationByUserId(user.UserId) != null)
                            return BusinessErrorCodes.ERROR_USER_INVITATION_IS_NOT_EXIST;

                        UpdateUserInvitedSetting(user.UserId, null);
                    }
                }

                if (user.RequireExternalLogin && !isExternalLogin && !byInviteCode)
                {
                    return AnyExternalLoginIdentity(user.UserId)
                        ? BusinessErrorCodes.ERROR_ONLY_EXTERNAL_LOGIN
                        : BusinessErrorCodes.ERROR_REQUIRE_EXTERNAL_LOGIN;
                }

                _dataProvider.SetUserLastLogin(user.UserId);

                return string.IsNullOrEmpty(user.Password) ? BusinessErrorCodes.ERROR_USER_NO_PASSWORD_SPECIFIED : 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public UserAuth AuthenticateUserWithLinkCode(string ip, string linkCode)
    {
        using (_taskManager.StartTask(UserTaskSource, "AUTHENTICATE_WITH_LINK_CODE"))
        {
            try
            {
                if (!InviteCodes.TryParse(linkCode, out string username, out string fingerprint))
                {
                    _taskManager.WriteWarning("User credentials not found");
                    return new UserAuth { AuthResult = BusinessErrorCodes.ERROR_USER_INVITATION_CODE_IS_UNCORRECT };
                }

                UserInfoInternal user = GetUserInternally(username);
                if (user == null || !InviteCodes.Matches(fingerprint, user.Password, user.Salt))
                {
                    _taskManager.WriteWarning("The link code does not match the account");
                    return new UserAuth { Username = username, AuthResult = BusinessErrorCodes.ERROR_USER_INVITATION_CODE_IS_UNCORRECT };
                }

                return new UserAuth
                {
                    Username = username,
                    AuthResult = AuthenticateUser(username, null, ip, false, null, true)
                };
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public UserInfo GetUserByUsernamePassword(string username, string password, string ip)
    {
        using (_taskManager.StartTask(UserTaskSource, "GET_BY_USERNAME_PASSWORD", username))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);
                if (user == null)
                {
                    _taskManager.WriteWarning("Account not found");
                    return null;
                }

                if (!string.IsNullOrEmpty(user.Password) && !CryptoUtils.VerifyPassword(password, user, _memoryCache))
                {
                    return null;
                }

                return new UserInfo(user) { PasswordHash = user.Password };
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public UserInfo GetUserByUsername(string username, string ip)
    {
        using (_taskManager.StartTask(UserTaskSource, "GET_BY_USERNAME", username))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);
                if (user == null)
                {
                    _taskManager.WriteWarning("Account not found");
                    return null;
                }

                return new UserInfo(user);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public bool IsFirstInstall(string ip)
    {
        using (_taskManager.StartTask(UserTaskSource, "CHECK_FIRST_INSTALL"))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                return _dataProvider.CheckFirstInstall();
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public bool IsMfaPassed(int userId)
    {
        // The user procedures do not return the flag; it is read from the row itself.
        using EnterpriseServerContext db = _dbContextFactory.Create();
        return db.Users.Where(u => u.UserID == userId).Select(u => u.MfaPassed).FirstOrDefault() == true;
    }

    public bool IsExchangeAccountMfaPassed(int accountId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();
        return db.ExchangeAccounts.Where(a => a.AccountID == accountId).Select(a => a.MfaPassed).FirstOrDefault() == true;
    }

    public void UpdateUserMfaPassed(ExternalLoginType externalType, int userId, bool? value)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();
        var user = db.Users.Find(userId);
        if (user == null)
            return;

        _taskManager.Write($"MFA passed ({externalType}) for user {userId}: {value}");
        user.MfaPassed = value;
        db.SaveChanges();
    }

    public void UpdateExchangeAccountMfaPassed(ExternalLoginType externalType, int accountId, bool? value)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();
        var account = db.ExchangeAccounts.FirstOrDefault(a => a.AccountID == accountId);
        if (account == null)
            return;

        _taskManager.Write($"MFA passed ({externalType}) for account {accountId}: {value}");
        account.MfaPassed = value;
        db.SaveChanges();
    }

    public void ChangeUserTwoFactorToken(int userId, string twoFactorToken)
    {
        UserInfoInternal user = GetUserInternally(userId);

        using (_taskManager.StartTask(UserTaskSource, "CHANGE_TWO_FACTOR_TOKEN", user.Username, user.UserId))
        {
            try
            {
                string hash = string.IsNullOrEmpty(twoFactorToken) ? null : CryptoUtils.CreateCodeHash(twoFactorToken);
                _dataProvider.ChangeUserTwoFactorToken(userId, hash);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public bool VerifyUserTwoFactorToken(string username, string password, string ip, string twoFactorToken)
    {
        using (_taskManager.StartTask(UserTaskSource, "GET_BY_USERNAME_PASSWORD", username))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);
                if (user == null)
                {
                    _taskManager.WriteWarning("Account not found");
                    return false;
                }

                return !string.IsNullOrEmpty(user.TwoFactorToken) && CryptoUtils.VerifyCode(twoFactorToken, user.TwoFactorToken);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public List<TwoFactorProvider> GetTwoFactorProviders(int userId)
    {
        var providers = new List<TwoFactorProvider>();
        UserInfoInternal user = GetUserInternally(userId);
        if (user == null)
            return providers;

        // A provider is offered only when the account can receive its code.
        if (!string.IsNullOrEmpty(user.Email))
            providers.Add(TwoFactorProvider.EmailCode);

        if (!string.IsNullOrEmpty(user.SecondaryPhone))
            providers.Add(TwoFactorProvider.SmsCode);

        using (EnterpriseServerContext db = _dbContextFactory.Create())
        {
            if (!string.IsNullOrEmpty(db.Users.Where(u => u.UserID == userId).Select(u => u.AuthenticatorOtpSecret).FirstOrDefault()))
                providers.Add(TwoFactorProvider.OneTimePassword);
        }

        return providers;
    }

    public int GetPasswordAge(int userId)
    {
        return UserPasswordPolicyHelper.GetPartsValueSafe(GetTalleRexPolicyParts(userId), UserPasswordPolicyHelper.MaxAgeIndex, 0);
    }

    public int GetDaysAfterWhichNotify(int userId, int mailTemplateNotificationDays = -1)
    {
        string[] parts = GetTalleRexPolicyParts(userId);
        bool sendNotification = UserPasswordPolicyHelper.GetPartsValueSafe(parts, UserPasswordPolicyHelper.SendNotificationIndex, false);
        int notificationDays = UserPasswordPolicyHelper.GetPartsValueSafe(parts, UserPasswordPolicyHelper.NotificationDaysIndex, 0);
        int maxPasswordAge = UserPasswordPolicyHelper.GetPartsValueSafe(parts, UserPasswordPolicyHelper.MaxAgeIndex, 0);

        if (!sendNotification || maxPasswordAge <= 0 || notificationDays <= 0)
            return -1;

        return Math.Max(maxPasswordAge - (mailTemplateNotificationDays == -1 ? notificationDays : mailTemplateNotificationDays), 0);
    }

    public int GetDaysAfterWhichDoNotNotify(int userId)
    {
        string[] parts = GetTalleRexPolicyParts(userId);
        bool sendNotification = UserPasswordPolicyHelper.GetPartsValueSafe(parts, UserPasswordPolicyHelper.SendNotificationIndex, false);
        int notificationDays = UserPasswordPolicyHelper.GetPartsValueSafe(parts, UserPasswordPolicyHelper.NotificationDaysIndex, 0);
        int maxPasswordAge = UserPasswordPolicyHelper.GetPartsValueSafe(parts, UserPasswordPolicyHelper.MaxAgeIndex, 0);

        return !sendNotification || maxPasswordAge <= 0 || notificationDays <= 0 ? -1 : maxPasswordAge;
    }

    public int GetPasswordHistoryCount(int userId)
    {
        return UserPasswordPolicyHelper.GetPartsValueSafe(GetTalleRexPolicyParts(userId), UserPasswordPolicyHelper.PasswordHistoryIndex, -1);
    }

    public int GetResetCodeLifeSpanMinutes(int userId)
    {
        return UserPasswordPolicyHelper.GetPartsValueSafe(GetTalleRexPolicyParts(userId), UserPasswordPolicyHelper.ResetCodeLifeSpanIndex, OrganizationDefaultPasswordSettings.ResetCodeLifeSpan);
    }

    public bool GetOverideSMSTwoFormIfUserHasMicrosoftMFA(int userId)
    {
        return UserPasswordPolicyHelper.GetPartsValueSafe(GetTalleRexPolicyParts(userId), UserPasswordPolicyHelper.OverrideSmsIndex, OrganizationDefaultPasswordSettings.OverideSMSTwoFormIfUserHasMicrosoftMFA);
    }

    public int GetUserPasswordMinimumLength(int userId)
    {
        UserPasswordPolicy policy = GetPasswordPolicy(userId);
        return policy.MinLength ?? 0;
    }

    public UserPasswordPolicy GetPasswordPolicy(int userId)
    {
        return GetPasswordPolicyExtended(userId).GetPolicy();
    }

    public bool IsTwoFactorProviderRequired(int userId)
    {
        UserPasswordPolicyExtended policy = GetPasswordPolicyExtended(userId);
        return policy.PolicyEnabled && policy.MfaRequired;
    }

    public bool IsCurrentUserTwoFactorProviderRequired()
    {
        return IsTwoFactorProviderRequired(_securityContext.User.UserId);
    }

    public bool ValidatePasswordPolicy(UserPasswordPolicy policy, string password)
    {
        if (policy == null)
            return true;

        password ??= string.Empty;

        if (policy.MinLength.HasValue && password.Length < policy.MinLength.Value)
            return false;

        if (policy.MaxLength.HasValue && policy.MaxLength.Value > 0 && password.Length > policy.MaxLength.Value)
            return false;

        if (policy.MinUpperCase.HasValue && password.Count(char.IsUpper) < policy.MinUpperCase.Value)
            return false;

        if (policy.MinNumbers.HasValue && password.Count(char.IsDigit) < policy.MinNumbers.Value)
            return false;

        if (policy.MinSymbols.HasValue && password.Count(c => !char.IsLetterOrDigit(c)) < policy.MinSymbols.Value)
            return false;

        return true;
    }

    public List<UserPasswordRestoreTypeAddress> GetRestoreTypes(string username, string ip)
    {
        using (_taskManager.StartTask(UserTaskSource, "GET_RESTORE_TYPES", username))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);
                if (user == null)
                {
                    _taskManager.WriteWarning("Account not found");
                    return null;
                }

                var types = new List<UserPasswordRestoreTypeAddress>();

                // Only the first letter and the one before "@" stay readable.
                if (user.Email != null && user.Email.Contains("@"))
                {
                    int at = user.Email.IndexOf('@');
                    string masked = user.Email.Substring(0, 1) + new string('*', Math.Max(at - 1, 0)) + user.Email.Substring(Math.Max(at - 1, 1));
                    types.Add(new UserPasswordRestoreTypeAddress { Type = UserPasswordRestoreType.Email, Address = masked });
                }

                // The last two digits of the mobile phone stay readable.
                if (!string.IsNullOrEmpty(user.SecondaryPhone))
                {
                    const int visible = 2;
                    string phone = user.SecondaryPhone;
                    string masked = phone.Length <= visible ? phone : new string('*', phone.Length - visible) + phone.Substring(phone.Length - visible);
                    types.Add(new UserPasswordRestoreTypeAddress { Type = UserPasswordRestoreType.Sms, Address = masked });
                }

                if (types.Count == 0)
                    _taskManager.WriteWarning("User do not have email or phone to restore pass.");

                return types;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int VerifyRestoreCode(string username, string code, string ip)
    {
        using (_taskManager.StartTask(UserTaskSource, "VERIFY_RESTORE_CODE", username))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                int result = CheckUserRestoreCode(code, GetUserInternally(username));
                if (result < 0)
                    _taskManager.WriteWarning($"Verification code is incorrect or expired. Error code: {result}");

                return result;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public bool CheckUserRestoreCode(string username, string code)
    {
        return CheckUserRestoreCode(code, GetUserInternally(username)) == 0;
    }

    public int RestorePasswordChange(string username, string code, string newPassword, string ip)
    {
        using (_taskManager.StartTask(UserTaskSource, "RestorePasswordChange", username))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);

                int result = CheckUserRestoreCode(code, user);
                if (result < 0)
                {
                    _taskManager.WriteWarning($"Verification code is incorrect or expired. Error code: {result}");
                    return result;
                }

                if (!ValidatePasswordPolicy(GetPasswordPolicy(user.UserId), newPassword))
                {
                    _taskManager.WriteWarning("The new password does not meet the password policy");
                    return BusinessErrorCodes.ERROR_USER_WRONG_PASSWORD;
                }

                result = ChangeUserPassword(user.UserId, newPassword, SecurityContext.AdminId);
                if (result == 0)
                {
                    // A used code does not open the account a second time.
                    _dataProvider.SetUserOneTimePassword(user.UserId, null);
                }

                return result;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int ChangePeerPassword(string username, string newPassword, string ip)
    {
        using (_taskManager.StartTask(UserTaskSource, "CHANGE_PEER_PASSWORD", username))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);

                if (user.IsPeer && PeerInvitationIsExpired(user.UserId))
                {
                    _taskManager.WriteWarning("Your invitation code expired. Please contact with Administrator.");
                    return BusinessErrorCodes.WARN_PEER_INVITATION_IS_EXPIRED;
                }

                int result = ChangeUserPassword(user.UserId, newPassword, SecurityContext.AdminId);
                if (result < 0)
                {
                    _taskManager.WriteWarning($"Changing peer password finished with error. Error code: {result}");
                    return result;
                }

                UpdatePeerPasswordSetting(user.UserId, null);
                DeletePeerInvitation(user.UserId);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int ChangeUserPassword(string username, string newPassword, string ip)
    {
        using (_taskManager.StartTask(UserTaskSource, "CHANGE_USER_PASSWORD", username))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);

                if (UserInvitationIsExpired(user.UserId))
                {
                    _taskManager.WriteWarning("Your invitation code expired. Please contact with Administrator.");
                    return BusinessErrorCodes.WARN_USER_INVITATION_IS_EXPIRED;
                }

                int result = ChangeUserPassword(user.UserId, newPassword, SecurityContext.AdminId);
                if (result < 0)
                {
                    _taskManager.WriteWarning($"Changing user password finished with error. Error code: {result}");
                    return result;
                }

                UpdateUserInvitedSetting(user.UserId, null);
                DeleteUserInvitation(user.UserId);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int ChangePeerPasswordAfterReset(string username, string newPassword, string ip)
    {
        using (_taskManager.StartTask(UserTaskSource, "CHANGE_PEER_PASSWORD_AFTER_RESET", username))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);
                int result = ChangeUserPassword(user.UserId, newPassword, SecurityContext.AdminId);
                if (result < 0)
                {
                    _taskManager.WriteWarning($"Changing peer password finished with error. Error code: {result}");
                    return result;
                }

                UpdatePeerPasswordSetting(user.UserId, null);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public string GetPasswordPolicy(string username, string code, string ip)
    {
        using (_taskManager.StartTask(UserTaskSource, "GET_PASSWORD_POLICY", username))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);
                int result = CheckUserRestoreCode(code, user, false);
                if (result < 0)
                {
                    _taskManager.WriteWarning($"Verification code is incorrect or expired. Error code: {result}");
                    return "";
                }

                return GetUserSettings(user.UserId, UserSettings.TalleRex_POLICY)?[UserSettings.TALLEREX_POLICY_PASSWORD_POLICY];
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public UserPasswordPolicy GetPasswordPolicyByCode(string username, string code, string ip)
    {
        using (_taskManager.StartTask(UserTaskSource, "GET_PASSWORD_POLICY_BY_CODE", username))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);
                if (CheckUserRestoreCode(code, user, false) < 0)
                {
                    _taskManager.WriteWarning("Verification code is incorrect or expired.");
                    return new UserPasswordPolicy();
                }

                return GetPasswordPolicy(user.UserId);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public string GetPasswordPolicyForPeer(string username, string ip)
    {
        return GetPasswordPolicyText("GET_PASSWORD_POLICY_FOR_PEER", username, ip);
    }

    public string GetPasswordPolicyForUser(string username, string ip)
    {
        return GetPasswordPolicyText("GET_PASSWORD_POLICY_FOR_USER", username, ip);
    }

    public ReissueRestoreCodeResult ReissuePasswordRestoreCode(string username, string code, string ip)
    {
        using (_taskManager.StartTask(UserTaskSource, "REISSUE_RESTORE_CODE", username))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);
                if (CheckUserRestoreCode(code, user) < 0)
                {
                    _taskManager.WriteWarning("Verification code is incorrect or expired.");
                    return new ReissueRestoreCodeResult { IsValid = false };
                }

                // The count of reissues travels with the code's holder as a cache entry for the
                // code's life span.
                string key = "UserRestoreCodeReissues_" + user.UserId;
                int reissues = _memoryCache.TryGetValue(key, out int count) ? count : 0;
                if (reissues >= MaxRestoreCodeReissues)
                {
                    _taskManager.WriteWarning("The restore code can not be reissued again.");
                    return new ReissueRestoreCodeResult { IsValid = false, IsLastAttempt = true };
                }

                string newCode = (100000 + RandomNumberGenerator.GetInt32(899999)).ToString();
                _dataProvider.SetUserOneTimePassword(user.UserId, CryptoUtils.Encrypt(newCode, _systemController.Value));
                _memoryCache.Set(key, reissues + 1, TimeSpan.FromMinutes(GetResetCodeLifeSpanMinutes(user.UserId)));

                return new ReissueRestoreCodeResult
                {
                    IsValid = true,
                    IsLastAttempt = reissues + 1 >= MaxRestoreCodeReissues,
                    NewCode = newCode
                };
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public void UserLoginError(string message)
    {
        using (_taskManager.StartTask(UserTaskSource, "UserLoginError"))
        {
            _taskManager.WriteError(message);
        }
    }

    public bool AreTablesCreated()
    {
        try
        {
            return _dataProvider.AreTablesCreated() && _dataProvider.GetDatabaseVersion() > 2000;
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning(ex, "Can't connect to DB to understand the tables are created.");
            return false;
        }
    }

    private bool IsPasswordValid(UserInfoInternal user, string password, bool isExternalLogin)
    {
        if (!isExternalLogin)
            return CryptoUtils.VerifyPassword(password, user, _memoryCache);

        using EnterpriseServerContext db = _dbContextFactory.Create();
        return CryptoUtils.VerifyExternalToken(password, db.Users.Find(user.UserId), _memoryCache);
    }

    private string GetPasswordPolicyText(string taskName, string username, string ip)
    {
        using (_taskManager.StartTask(UserTaskSource, taskName, username))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);
                return GetUserSettings(user.UserId, UserSettings.TalleRex_POLICY)?[UserSettings.TALLEREX_POLICY_PASSWORD_POLICY];
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    private UserPasswordPolicyExtended GetPasswordPolicyExtended(int userId)
    {
        string passwordPolicy = GetUserSettings(userId, userId, UserSettings.TalleRex_POLICY)?[UserSettings.TALLEREX_POLICY_PASSWORD_POLICY];
        return UserPasswordPolicyHelper.ParseUserPasswordPolicy(passwordPolicy);
    }

    private string[] GetTalleRexPolicyParts(int userId)
    {
        string passwordPolicy = GetUserSettings(userId, userId, UserSettings.TalleRex_POLICY)?[UserSettings.TALLEREX_POLICY_PASSWORD_POLICY];
        if (passwordPolicy == null)
        {
            _taskManager.WriteWarning($"ERROR. TalleRexPolicy is null for user {userId}");
        }

        return passwordPolicy?.Split(';');
    }

    /// <summary>
    /// 0 for a valid code; the secure form waits first, so codes can not be guessed quickly.
    /// </summary>
    private int CheckUserRestoreCode(string code, UserInfoInternal user, bool secure = true)
    {
        if (secure)
        {
            lock (RestoreCodeLock)
            {
                Thread.Sleep(2000);
            }
        }

        if (user == null || string.IsNullOrEmpty(code))
            return BusinessErrorCodes.ERROR_USER_INCORRECT_RESET_CODE;

        if (code != CryptoUtils.Decrypt(user.OneTimePasswordState, _systemController.Value))
            return BusinessErrorCodes.ERROR_USER_INCORRECT_RESET_CODE;

        if (user.Changed.AddMinutes(GetResetCodeLifeSpanMinutes(user.UserId)) < DateTime.Now)
            return BusinessErrorCodes.ERROR_USER_EXPIRED_RESET_CODE;

        return 0;
    }

    private bool CheckIPAccessRestrictions(UserInfoInternal user, string remoteIP, out bool hasIpEntries)
    {
        hasIpEntries = false;

        UserSettings settings = user.IsPeer
            ? GetUserSettings(user.UserId, UserSettingsWriteRules.IpRestrictionsSettingsName)
            : GetUserSettingsNotInherited(user.UserId, UserSettingsWriteRules.IpRestrictionsSettingsName);

        bool enabled = bool.TryParse(settings["PortalIPAddressRestrictionsEnabled"], out bool e) && e;
        string ipRestrictions = settings["PortalIPAddressRestrictions"];
        if (!enabled || string.IsNullOrEmpty(ipRestrictions))
        {
            return true;
        }

        string[] ipAddresses = ipRestrictions.Split(new[] { ',', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        if (ipAddresses.Length == 0)
        {
            return false;
        }

        hasIpEntries = true;
        try
        {
            IPAddress ip = IPAddress.Parse(remoteIP);
            // An entry without a prefix length is one address; an entry that does not parse is skipped.
            return ipAddresses.Any(entry => IPNetwork.TryParse(entry.Contains('/') ? entry.Trim() : entry.Trim() + (entry.Contains(':') ? "/128" : "/32"), out IPNetwork network) && network.Contains(ip));
        }
        catch (Exception)
        {
            // An invalid address leaves the restriction unmatched.
            return false;
        }
    }
}
