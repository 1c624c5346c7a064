/*
 * Signs WebDav portal users of organization accounts in and lets them restore a forgotten
 * password. Login checks a recaptcha gate first. It then accepts either the account password or a
 * short-lived token that ExternalLogin creates after a Microsoft sign-in. Where the account
 * requires it, Login also demands a second factor, which SendTwoFactorCode stores and
 * VerifyTwoFactorCode checks. Password restoration runs in order: GetPasswordRestoreTypes lists
 * the channels, and SendPasswordRestoreCode stores a code. GetPasswordPolicy,
 * ReissuePasswordRestoreCode and RestorePassword each check that code before they act. Tokens,
 * codes, providers and counters live only in the injected IMemoryCache, under keys built from an
 * account id, user name or IP.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.ExternalLogin;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Auth
{
    public class WebDavAuthController : IWebDavAuthController
    {
        private readonly ITaskManager _taskManager;
        private readonly ISystemController _systemController;
        private readonly IUserController _userController;
        private readonly IMemoryCache _memoryCache;
        private readonly IDbContextFactory _dbContextFactory;
        private readonly MicrosoftExternalLoginController _msExternalLoginController;
        private readonly IEcommerceController _ecommerceController;
        private readonly SecurityContext _securityContext;
        private readonly IDataProvider _dataProvider;
        private readonly IBackgroundController _backgroundController;
        /// <summary>
        /// Used to confirm authenticator codes and to read the current authenticator code when one
        /// is sent or stored.
        /// </summary>
        private readonly IOrgUsersAuthOtpService _authOtpService;
        private readonly IOrganizationController _orgController;
        /// <summary>
        /// Only used by GetWebDavTwoFactorProviders to decide whether the authenticator option is
        /// offered.
        /// </summary>
        private readonly IOrgUsersAuthOtpService _exchangeAccountsAuthOtpService;

        private const string InvalidRecaptchaWarning = "Invalid recaptcha";
        private const string InviteCodeCaptchaId = "#inviteCode#";
        /// <summary>
        /// Checked in SendPasswordRestoreCode against a per-username counter. With a limit of 5,
        /// the fifth request raises the count from 4 to 5 and is still served, and the sixth sees 5
        /// and gets IsLocked.
        /// </summary>
        private const int MaxPasswordRestoreSendAttempts = 5;
        /// <summary>
        /// Same check keyed by client IP across all user names: the twenty-first request from one
        /// IP inside the window is locked, whatever user name it names.
        /// </summary>
        private const int MaxPasswordRestoreSendAttemptsPerIp = 20;

        public WebDavAuthController(ITaskManager taskManager, ISystemController systemController, IUserController userController,
            IMemoryCache memoryCache, IDbContextFactory dbContextFactory,
            MicrosoftExternalLoginController msExternalLoginController, IEcommerceController ecommerceController,
            SecurityContext securityContext, IDataProvider dataProvider, IBackgroundController backgroundController, IOrgUsersAuthOtpService authOtpService, IOrganizationController orgController, IOrgUsersAuthOtpService exchangeAccountsAuthOtpService)
        {
            _taskManager = taskManager;
            _systemController = systemController;
            _userController = userController;
            _memoryCache = memoryCache;
            _dbContextFactory = dbContextFactory;
            _msExternalLoginController = msExternalLoginController;
            _ecommerceController = ecommerceController;
            _securityContext = securityContext;
            _dataProvider = dataProvider;
            _backgroundController = backgroundController;
            _authOtpService = authOtpService;
            _orgController = orgController;
            _exchangeAccountsAuthOtpService = exchangeAccountsAuthOtpService;
        }

        /// <summary>
        /// Pure delegation to the user controller; no auth state from this class is involved.
        /// </summary>
        public string GenerateChatBeaconIntegrationScriptWebDavPortal(WebDavLoginUserInfo userInfo)
        {
            return _userController.GenerateChatBeaconIntegrationScriptWebDavPortal(userInfo);
        }
        #region External Auth
        /// <summary>
        /// One slot per account, so a newer external login replaces the token of an earlier one.
        /// </summary>
        private string ExternalTokenCacheKey(int accountId) => $"WebDav_{accountId}_ExternalToken";
        private string GetExternalToken(int accountId)
        {
            // Yields null once the five-minute entry has expired or was never set, which Login
            // then treats as a wrong password.
            return _memoryCache.Get(ExternalTokenCacheKey(accountId))?.ToString();
        }
        private void SetExternalToken(int accountId, string token)
        {
            // Passing null or an empty token clears the slot instead of storing an empty value.
            if (string.IsNullOrEmpty(token))
            {
                _memoryCache.Remove(ExternalTokenCacheKey(accountId));
            }
            else
            {
                // The TimeSpan overload sets an absolute expiry relative to now, so the token dies
                // five minutes after issue even if it is read meanwhile.
                _memoryCache.Set(ExternalTokenCacheKey(accountId), token, TimeSpan.FromMinutes(5));
            }
        }
        /// <summary>
        /// Callers may need two round trips. The first call, with no TwoFactorCode, may return
        /// TwoFactorRequired after sending a code. The second call repeats the credentials and adds
        /// the code. Every failure after the recaptcha gate adds a failed attempt, and the result
        /// reports whether a recaptcha will be needed next time.
        /// </summary>
        public WebDavAuthResult Login(WebDavAuthLogin data)
        {
            using (_taskManager.StartTask("WebDavAuth", "Login", data.Login))
            {
                // Built per request from login, IP and the shared cache; the same construction is
                // repeated in every public entry point below.
                var recaptchaManager = new RecaptchaManager(data.Login, data.Ip, _memoryCache, _systemController);
                // Runs before any directory lookup, so a failed recaptcha never reaches credential
                // checks.
                if (!recaptchaManager.ValidateRecaptcha(data.Recaptcha))
                {
                    _taskManager.WriteWarning("Invalid recaptcha: " + recaptchaManager.RejectionReason);
                    return new WebDavAuthResult()
                    {
                        Result = WebDavAuthResultCode.InvalidRecaptcha,
                        IsRecaptchaRequired = true
                    };
                }

                var account = _orgController.GetAccountByUserPrincipalName(data.Login);

                // There are three ways to reject a login. The first is an unknown login. The
                // second is a password login whose credentials fail. The third is an external
                // login whose Password field is empty or differs from the cached token. All three
                // give the same InvalidPassword code.
                if (account == null || (!data.IsExternal && !_orgController.ValidateCredentials(data.Login, data.Password, null, false))
                    || (data.IsExternal && (string.IsNullOrEmpty(data.Password) || GetExternalToken(account.AccountId) != data.Password)))
                {
                    _taskManager.WriteWarning("Password is not valid");
                    return new WebDavAuthResult()
                    {
                        Result = WebDavAuthResultCode.InvalidPassword,
                        IsRecaptchaRequired = recaptchaManager.AddFailedAttempt()
                    };
                }

                // Only external logins can count an earlier MFA pass; password logins always go
                // through the two-factor check below.
                var mfaPassed = data.IsExternal ? _userController.IsExchangeAccountMfaPassed(account.AccountId) : false;
                if (mfaPassed)
                {
                    // Refreshes the stored Microsoft MFA record for the account when a prior pass
                    // is accepted.
                    _userController.UpdateExchangeAccountMfaPassed(ExternalLoginType.Microsoft, account.AccountId);
                }

                // A second factor is skipped when the login does not require one, when an MFA pass
                // was found, or when an external login uses an account with external-login MFA
                // enabled.
                if (_orgController.GetTwoFactorRequiredByLogin(data.Login) && !mfaPassed &&
                    !(data.IsExternal && _orgController.IsExternalLoginMfaEnabled(account.AccountId)))
                {
                    // An absent code means this is the first round trip, so a code is issued
                    // rather than checked.
                    if (string.IsNullOrEmpty(data.TwoFactorCode))
                    {
                        // The enriched record supplies the phone and external email used for
                        // delivery and falls back to the plain account when none is returned.
                        var enrichedAccount = _orgController.GetUserGeneralSettingsWithExtraData(account.ItemId, account.AccountId) ?? account;
                        return SendTwoFactorCode(enrichedAccount, data.TwoFactorProvider);
                    }
                    else if (!VerifyTwoFactorCode(data, account))
                    {
                        _taskManager.WriteWarning("Invalid two factor code");
                        return new WebDavAuthResult()
                        {
                            Result = WebDavAuthResultCode.InvalidTwoFactorCode,
                            IsRecaptchaRequired = recaptchaManager.AddFailedAttempt()
                        };
                    }
                }

                _taskManager.Write("Success");
                // Attempts are reset only after every check, including the second factor, has
                // passed.
                recaptchaManager.ResetAttempts();
                return new WebDavAuthResult()
                {
                    Result = WebDavAuthResultCode.Successful,
                    UserName = data.Login,
                    Email = account.PrimaryEmailAddress,
                    AccountId = account.AccountId,
                    OrgItemId = account.ItemId,
                    DisplayName = account.DisplayName,
                    OrganizationId = _orgController.GetOrganization(account.ItemId)?.OrganizationId
                };
            }
        }

        private bool VerifyTwoFactorCode(WebDavAuthLogin data, OrganizationUser user)
        {
            // Reads what SendTwoFactorCode cached. If the provider entry has expired, Email is
            // assumed, and the code entry, also gone, makes the check fail.
            var twoFactorTypeProvider = (TwoFactorProvider?)_memoryCache.Get($"WebDav_{user.AccountId}_TwoFactorProvider") ?? TwoFactorProvider.Email;
            var twoFactorCode = _memoryCache.Get($"WebDav_{user.AccountId}_TwoFactorCode")?.ToString();

            // Authenticator codes are confirmed entirely by the OTP service; the cached code and
            // the attempt guard below are not used.
            if (twoFactorTypeProvider == TwoFactorProvider.AuthenticatorOtp)
            {
                return _authOtpService.ConfirmAuthOtp(user.ItemId, user.AccountId, data.TwoFactorCode, data.Ip);
            }

            // The guard is scoped to "2fa" and keyed by org item and account. When it refuses a
            // new attempt, the method returns false even for a correct code.
            var attemptGuard = new AttemptGuard(_memoryCache, "2fa");
            var key = $"org:{user.ItemId}:{user.AccountId}";
            if (!attemptGuard.TryBeginAttempt(key, out var clearedDecoy))
            {
                _taskManager.WriteWarning("Too many wrong codes: the second factor of this account is locked for a while");
                return false;
            }
            // Surrounding whitespace is ignored, and both values must be non-empty, so an expired
            // code never matches an empty submission.
            var submitted = data.TwoFactorCode?.Trim();
            if (!string.IsNullOrEmpty(twoFactorCode) && !string.IsNullOrEmpty(submitted)
                && ConstantTime.AreEqual(twoFactorCode, submitted))
            {
                // A match resets the guard and removes the cached code, so each emailed or texted
                // code works once.
                attemptGuard.Reset(key);
                _memoryCache.Remove($"WebDav_{user.AccountId}_TwoFactorCode");
                return true;
            }
            return false;
        }

        private WebDavAuthResult SendTwoFactorCode(OrganizationUser user, TwoFactorProvider twoFactorTypeProvider)
        {
            // The provider list comes in the fixed order authenticator, SMS, email, filtered by
            // what the account supports.
            var providers = GetWebDavTwoFactorProviders(user);
            if (twoFactorTypeProvider == TwoFactorProvider.Unknown)
            {
                // Provider choice when none was requested: the user's stored preference is used,
                // or else the organization default. A name that Enum.TryParse cannot read becomes
                // Unknown. For example, a preference of "Sms" for a user with no mobile phone
                // gives a list of [Email]. Sms is not in that list, so providers[0] replaces it
                // with Email.
                var preferred = string.IsNullOrEmpty(user.TwoFactorProvider) ? _orgController.GetTwoFactorRequiredDefault() : user.TwoFactorProvider;
                if (!string.IsNullOrEmpty(preferred))
                {
                    twoFactorTypeProvider = Enum.TryParse<TwoFactorProvider>(preferred, out var provider) ? provider : TwoFactorProvider.Unknown;
                }
            }
            if (!providers.Contains(twoFactorTypeProvider) && providers.Length > 0)
            {
                twoFactorTypeProvider = providers[0];
            }

            // The throttle marker is keyed per account and per provider, so switching from email
            // to SMS is not blocked by a recent email.
            var sentCacheKey = $"WebDav_{user.AccountId}_TwoFactorSent_{twoFactorTypeProvider}";
            var isRateLimituedOrStandardSecondFactorMethod = twoFactorTypeProvider == TwoFactorProvider.Email || twoFactorTypeProvider == TwoFactorProvider.Sms;

            // Within one minute of the last email or SMS send, no new code is made, and the code
            // cached earlier, valid for five minutes, still works.
            if (isRateLimituedOrStandardSecondFactorMethod && _memoryCache.TryGetValue(sentCacheKey, out _))
            {
                _taskManager.Write("Two factor code send skipped (rate-limited)");
                return new WebDavAuthResult()
                {
                    Result = WebDavAuthResultCode.TwoFactorCodeAlreadySent,
                    TwoFactorProviders = providers,
                    CurrentTwoFactorProvider = twoFactorTypeProvider
                };
            }

            // The code lies between 100000 and 999999. For the authenticator, it is replaced by
            // the service's current code before caching.
            string twoFactorCode = GenerateSixDigitCode();
            if (twoFactorTypeProvider == TwoFactorProvider.AuthenticatorOtp)
            {
                var storedOtp = _authOtpService.GetAuthOtp(user.ItemId, user.AccountId);
                // Without a stored authenticator secret, nothing is cached, and the caller is told
                // the authenticator is unavailable.
                if (storedOtp == null)
                {
                    return new WebDavAuthResult()
                    {
                        Result = WebDavAuthResultCode.AuthenticatorUnavailable,
                    };
                }
                twoFactorCode = storedOtp.Code;
            }

            // Both entries are overwritten together, so a new send replaces any earlier code;
            // VerifyTwoFactorCode reads these two keys.
            _memoryCache.Set($"WebDav_{user.AccountId}_TwoFactorCode", twoFactorCode, TimeSpan.FromMinutes(5));
            _memoryCache.Set($"WebDav_{user.AccountId}_TwoFactorProvider", twoFactorTypeProvider, TimeSpan.FromMinutes(5));

            int exchangeOrganizationId = 1;

            // Email goes to the external address when one is set, else to the primary address. SMS
            // uses the mobile phone, passed as SecondaryPhone.
            var userInfo = new UserInfo()
            {
                UserName = user.UserPrincipalName,
                FirstName = user.FirstName,
                LastName = user.LastName,
                HtmlMail = true,
                Email = string.IsNullOrEmpty(user.ExternalEmail) ? user.PrimaryEmailAddress : user.ExternalEmail,
                SecondaryPhone = user.MobilePhone
            };

            // Delivery errors are logged and swallowed; the cached code stays and the caller still
            // gets TwoFactorRequired.
            try
            {
                switch (twoFactorTypeProvider)
                {
                    case TwoFactorProvider.Email:
                        _userController.SendPeerTwoFactorEmail(exchangeOrganizationId, userInfo, twoFactorCode);
                        break;
                    case TwoFactorProvider.Sms:
                        _userController.SendPeerTwoFactorCodeSms(exchangeOrganizationId, userInfo, twoFactorCode);
                        break;
                    // The authenticator provider sends nothing, since the user reads the code from
                    // their app.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            // The one-minute marker is set even when the send above threw.
            if (isRateLimituedOrStandardSecondFactorMethod)
            {
                _memoryCache.Set(sentCacheKey, DateTime.UtcNow, TimeSpan.FromMinutes(1));
            }
            _taskManager.Write("Two factor code required");

            return new WebDavAuthResult()
            {
                Result = WebDavAuthResultCode.TwoFactorRequired,
                TwoFactorProviders = providers,
                CurrentTwoFactorProvider = twoFactorTypeProvider
            };
        }

        /// <summary>
        /// A null account leaves only Email. Email is included for every account. SMS needs a
        /// mobile phone and complete Twilio settings, and the authenticator needs a stored OTP.
        /// </summary>
        private TwoFactorProvider[] GetWebDavTwoFactorProviders(OrganizationUser account)
        {
            bool hasTwilioSettings = CheckTwilioSettings();
            bool onlyAuthOtp = account == null;
            bool allowSms = !onlyAuthOtp && !string.IsNullOrEmpty(account.MobilePhone) && hasTwilioSettings;
            bool allowOtp = !onlyAuthOtp && _exchangeAccountsAuthOtpService.HasAuthOtp(account.ItemId, account.AccountId);
            bool allowEmail = true;
            return new[] { TwoFactorProvider.AuthenticatorOtp, TwoFactorProvider.Sms, TwoFactorProvider.Email }
                .Where(x => (x == TwoFactorProvider.Sms && allowSms) ||
                            (x == TwoFactorProvider.AuthenticatorOtp && allowOtp) ||
                            (x == TwoFactorProvider.Email && allowEmail)).ToArray();

            // SMS counts as configured only when account SID, auth token and sender number are all
            // non-empty in the active TwilioSettings.
            bool CheckTwilioSettings()
            {
                var twilioSettings = _systemController.GetSystemSettingsActive("TwilioSettings", false);

                return !(twilioSettings == null ||
                    string.IsNullOrEmpty(twilioSettings.GetValueOrDefault("TwilioAccountSid", string.Empty)) ||
                    string.IsNullOrEmpty(twilioSettings.GetValueOrDefault("TwilioAuthToken", string.Empty)) ||
                    string.IsNullOrEmpty(twilioSettings.GetValueOrDefault("TwilioPhoneFrom", string.Empty)));
            }
        }

        /// <summary>
        /// Only Microsoft is mapped. Other types throw NotSupportedException, and ExternalLogin
        /// calls this outside its try block, so the exception reaches its caller.
        /// </summary>
        private IExternalLoginController GetExternalLoginController(ExternalLoginType externalLoginType)
        {
            switch (externalLoginType)
            {
                case ExternalLoginType.Microsoft:
                    return _msExternalLoginController;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// External sign-in ends by creating a token, not a session. The client must then call
        /// Login with IsExternal set and the token as Password within five minutes.
        /// </summary>
        public ExternalAuthResult ExternalLogin(ExternalLoginType type, KeyValue[] args)
        {
            using (_taskManager.StartTask("WebDavAuth", "ExternalLogin"))
            {
                var controller = GetExternalLoginController(type);
                var result = new ExternalAuthResult()
                {
                    LogoutUrl = controller.LogoutUrl,
                    LoginType = type
                };
                try
                {
                    // The login controller may throw ExternalLoginNeedRedirectionException. The
                    // catch below turns that into a NeedRedirection result carrying the URL to
                    // visit first.
                    result.Identity = controller.GetExternalLoginData(ExternalLoginDest.WebDav, args);
                    using (var db = _dbContextFactory.Create())
                    {
                        // FirstOrDefault on an int yields 0 when no linked identity exists, and 0
                        // is then the "not found" marker.
                        int accountId = db.ExchangeAccountsExternalLogins.Where(o => o.Type == (int)type && o.Identity == result.Identity).Select(o => o.AccountId).FirstOrDefault();
                        if (accountId == 0 && (type == ExternalLoginType.Microsoft) && !string.IsNullOrEmpty(result.Identity))
                        {
                            // Fallback for Microsoft identities: the identity is matched against
                            // the decrypted user principal name inside OpenCryptoKey.
                            accountId = db.OpenCryptoKey(() => db.ExchangeAccountsDecrypted.Where(o => o.UserPrincipalName == result.Identity).Select(o => o.AccountID).FirstOrDefault());
                        }
                        if (accountId == 0)
                        {
                            result.Result = ExternalAuthResultCode.NotRegistered;
                            return result;
                        }
                        OrganizationUser account = _orgController.GetAccountById(accountId);
                        result.Result = ExternalAuthResultCode.Successful;
                        result.UserName = account.UserPrincipalName;
                        // A fresh GUID from SecurityUtils is cached against the account;
                        // GetExternalToken returns it to Login for comparison.
                        result.ExternalToken = TalleRex.Base.Utilities.SecurityUtils.CreateSecureGuid().ToString();
                        SetExternalToken(account.AccountId, result.ExternalToken);
                        return result;
                    }
                }
                catch (ExternalLoginNeedRedirectionException ex)
                {
                    result.Result = ExternalAuthResultCode.NeedRedirection;
                    result.RedirectUrl = ex.Url;
                    return result;
                }
            }
        }
        #endregion
        #region PasswordRestoration

        private string MaskEmail(string email)
        {
            string masked = string.Empty;
            int atIndex = email.IndexOf('@');
            if (atIndex > 2)
            {
                masked = email.Substring(0, 1);
                for (int i = 1; i < atIndex - 1; i++) masked += "*";
                masked += email.Substring(atIndex - 1);
            }
            else
            {
                masked = email;
            }
            return masked;
        }

        /// <summary>
        /// Stars all but the last two characters, so "+15551234" becomes seven stars and "34". Null
        /// becomes an empty string, and two or fewer characters are returned as they are.
        /// </summary>
        private static string MaskPhone(string phone)
        {
            if (string.IsNullOrEmpty(phone)) return phone ?? "";
            if (phone.Length <= 2) return phone;
            return new string('*', phone.Length - 2) + phone.Substring(phone.Length - 2);
        }

        /// <summary>
        /// The upper bound of GetInt32 is exclusive, so the result is always exactly six digits and
        /// never starts with zero.
        /// </summary>
        private static string GenerateSixDigitCode() =>
            global::System.Security.Cryptography.RandomNumberGenerator.GetInt32(100000, 1000000).ToString();

        /// <summary>
        /// An unknown user name still gets one Email entry built from the user name itself, so the
        /// reply has the same shape as for a real account.
        /// </summary>
        public AuthResultBase<UserPasswordRestoreTypeAddress[]> GetPasswordRestoreTypes(string username, string recaptcha, string ip)
        {
            using (_taskManager.StartTask("WebDavAuth", "GetPasswordRestoreTypes", username))
            {
                var recaptchaManager = new RecaptchaManager(username, ip, _memoryCache, _systemController);
                if (!recaptchaManager.ValidateRecaptcha(recaptcha))
                {
                    _taskManager.WriteWarning("Invalid recaptcha: " + recaptchaManager.RejectionReason);
                    return new AuthResultBase<UserPasswordRestoreTypeAddress[]>()
                    {
                        IsRecaptchaRequired = true
                    };
                }

                var account = _orgController.GetAccountByUserPrincipalName(username);
                var enrichedAccount = account != null
                    ? _orgController.GetUserGeneralSettingsWithExtraData(account.ItemId, account.AccountId) ?? account
                    : null;

                // Select is lazy, so this projection runs once for Count() and again for
                // ToArray(). The Sms branch reads enrichedAccount only when SMS was allowed, which
                // needs a non-null account.
                var types = GetWebDavTwoFactorProviders(enrichedAccount).Select(x => new UserPasswordRestoreTypeAddress()
                {
                    Type = x == TwoFactorProvider.Sms
                        ? UserPasswordRestoreType.Sms
                        : x == TwoFactorProvider.Email
                            ? UserPasswordRestoreType.Email
                            : UserPasswordRestoreType.AuthenticatorOtp,
                    Address = x == TwoFactorProvider.Sms
                        ? MaskPhone(enrichedAccount.MobilePhone)
                        : x == TwoFactorProvider.Email
                            ? MaskEmail(enrichedAccount?.GetEmailForNotifications() ?? username)
                            : null
                });

                // An empty list is counted as a failed attempt. A non-empty list resets the
                // attempts only when a recaptcha was actually supplied.
                if (types == null || types.Count() == 0)
                {
                    recaptchaManager.AddFailedAttempt();
                }
                else if (!string.IsNullOrEmpty(recaptcha))
                {
                    recaptchaManager.ResetAttempts();
                }

                return new AuthResultBase<UserPasswordRestoreTypeAddress[]>()
                {
                    Result = types.ToArray(),
                    IsRecaptchaRequired = recaptchaManager.IsRequired()
                };
            }
        }

        /// <summary>
        /// Requires a valid restore code but does not consume it, so the same code can still be
        /// used by RestorePassword afterwards. On failure, an empty policy object is returned
        /// instead of null.
        /// </summary>
        public AuthResultBase<UserPasswordPolicy> GetPasswordPolicy(string username, string code, string recaptcha, string ip)
        {
            using (_taskManager.StartTask("WebDavAuth", "GetPasswordPolicy", username))
            {
                var recaptchaManager = new RecaptchaManager(username, ip, _memoryCache, _systemController);
                if (!recaptchaManager.ValidateRecaptcha(recaptcha))
                {
                    _taskManager.WriteWarning("Invalid recaptcha: " + recaptchaManager.RejectionReason);
                    return new AuthResultBase<UserPasswordPolicy>()
                    {
                        IsRecaptchaRequired = true,
                        Result = new UserPasswordPolicy()
                    };
                }

                var account = _orgController.GetAccountByUserPrincipalName(username);

                if (account == null || !ValidateRestoreCode(account.ItemId, account.AccountId, code, ip))
                {
                    recaptchaManager.AddFailedAttempt();
                    return new AuthResultBase<UserPasswordPolicy>()
                    {
                        IsRecaptchaRequired = recaptchaManager.IsRequired(),
                        Result = new UserPasswordPolicy()
                    };
                }

                recaptchaManager.ResetAttempts();

                var result = GetPasswordPolicy(account.ItemId);
                return new AuthResultBase<UserPasswordPolicy>()
                {
                    IsRecaptchaRequired = recaptchaManager.IsRequired(),
                    Result = result
                };

            }
        }

        /// <summary>
        /// Skips the recaptcha and restore-code checks; the caller must already have authenticated
        /// the user for itemId.
        /// </summary>
        public UserPasswordPolicy GetPasswordPolicyForAuthenticatedUser(int itemId)
        {
            return GetPasswordPolicy(itemId);
        }

        /// <summary>
        /// Copies the organization's password settings one field at a time into the policy that
        /// clients and ValidatePasswordPolicy use.
        /// </summary>
        private UserPasswordPolicy GetPasswordPolicy(int itemId)
        {
            var settings = _orgController.GetOrganizationPasswordSettings(itemId);
            return new UserPasswordPolicy()
            {
                BreachTolerance = settings.PasswordBreachTolerance,
                MaxLength = settings.MaximumLength,
                MinLength = settings.MinimumLength,
                MinNumbers = settings.NumbersCount,
                MinSymbols = settings.SymbolsCount,
                MinUpperCase = settings.UppercaseLettersCount,
                NotEqualToUserName = settings.NotEqualedUserName

            };
        }

        /// <summary>
        /// A correct code is swapped for a new one that is returned in the reply. A wrong code
        /// counts toward a per-user limit of two. For example, the first failure sets the count to
        /// 1 with IsLastAttempt false. The second sets it to 2 with IsLastAttempt true, which
        /// deletes the stored code and the counter, so a new code must be sent.
        /// </summary>
        public AuthResultBase<ReissueRestoreCodeResult> ReissuePasswordRestoreCode(string username, string code, string recaptcha, string ip)
        {
            using (_taskManager.StartTask("WebDavAuth", "ReissuePasswordRestoreCode", username))
            {
                var recaptchaManager = new RecaptchaManager(username, ip, _memoryCache, _systemController);
                if (!recaptchaManager.ValidateRecaptcha(recaptcha))
                {
                    _taskManager.WriteWarning("Invalid recaptcha: " + recaptchaManager.RejectionReason);
                    return new AuthResultBase<ReissueRestoreCodeResult>()
                    {
                        IsRecaptchaRequired = true,
                        Result = null
                    };
                }

                var account = _orgController.GetAccountByUserPrincipalName(username);

                if (account == null || !ValidateRestoreCode(account.ItemId, account.AccountId, code, ip))
                {
                    var cacheKey1 = GetAttemptsCountCacheKey(username);
                    var attempts = _memoryCache.Get<int>(cacheKey1);
                    attempts++;
                    // The one-hour expiry is reset on each failure, so the window runs from the
                    // latest wrong code.
                    _memoryCache.Set(cacheKey1, attempts, DateTimeOffset.Now.AddHours(1));
                    var isLastAttempt = attempts > 1;
                    recaptchaManager.AddFailedAttempt();
                    if (isLastAttempt)
                    {
                        if (account != null)
                        {
                            _memoryCache.Remove(RestoreCodeCacheKey(account.AccountId));
                        }
                        _memoryCache.Remove(cacheKey1);
                    }

                    return new AuthResultBase<ReissueRestoreCodeResult>()
                    {
                        IsRecaptchaRequired = recaptchaManager.IsRequired(),
                        Result = new ReissueRestoreCodeResult()
                        {
                            IsValid = false,
                            IsLastAttempt = isLastAttempt
                        }
                    };
                }
                else
                {
                    recaptchaManager.ResetAttempts();
                    var newCode = GenerateSixDigitCode();
                    // The restore type is stored as null, so later checks of the reissued code use
                    // the cached-code path even if the first code came from the authenticator.
                    SetRestoreCode(account.AccountId, null, newCode);
                    // Gives the new code a fresh set of tries under the restore guard.
                    new AttemptGuard(_memoryCache, "restore").Reset($"org:{account.ItemId}:{account.AccountId}");

                    return new AuthResultBase<ReissueRestoreCodeResult>()
                    {
                        IsRecaptchaRequired = recaptchaManager.IsRequired(),
                        Result = new ReissueRestoreCodeResult()
                        {
                            IsValid = true,
                            NewCode = newCode
                        }
                    };
                }
            }
        }

        /// <summary>
        /// The user name is lower-cased, so counts ignore letter case; a null name just adds
        /// nothing between the fixed parts.
        /// </summary>
        private static string GetAttemptsCountCacheKey(string username) =>
            "ReissuePasswordRestoreCode_" + username?.ToLower() + "_count";

        private static string GetSendAttemptsCountCacheKey(string username) =>
            "SendPasswordRestoreCode_" + username?.ToLower() + "_count";

        /// <summary>
        /// The IP goes into the key as given, with no normalizing.
        /// </summary>
        private static string GetSendAttemptsCountCacheKeyByIp(string ip) =>
            "SendPasswordRestoreCode_ip_" + ip + "_count";

        /// <summary>
        /// Each Set in SendPasswordRestoreCode resets the expiry, so the lockout lasts 30 minutes
        /// from the latest counted request.
        /// </summary>
        private static readonly TimeSpan PasswordRestoreSendLockoutWindow = TimeSpan.FromMinutes(30);

        /// <summary>
        /// Checks run in a fixed order: recaptcha, restore code, not the current password, password
        /// policy, then the directory update. Every failure, and any exception, adds a failed
        /// attempt. An exception is reported as DontMatchConstraints.
        /// </summary>
        public AuthResultBase<RestorePasswordResultCode> RestorePassword(string username, string code, string password, string recaptcha, string ip)
        {
            using (_taskManager.StartTask("WebDavAuth", "RestorePassword", username))
            {
                var recaptchaManager = new RecaptchaManager(username, ip, _memoryCache, _systemController);
                try
                {
                    if (!recaptchaManager.ValidateRecaptcha(recaptcha))
                    {
                        _taskManager.WriteWarning("Invalid recaptcha: " + recaptchaManager.RejectionReason);
                        return new AuthResultBase<RestorePasswordResultCode>()
                        {
                            IsRecaptchaRequired = true,
                            Result = RestorePasswordResultCode.InvalidRecaptcha
                        };
                    }

                    var account = _orgController.GetAccountByUserPrincipalName(username);

                    if (account == null || !ValidateRestoreCode(account.ItemId, account.AccountId, code, ip))
                    {
                        recaptchaManager.AddFailedAttempt();
                        return new AuthResultBase<RestorePasswordResultCode>()
                        {
                            IsRecaptchaRequired = recaptchaManager.IsRequired(),
                            Result = RestorePasswordResultCode.InvalidRestoreCode
                        };
                    }

                    // If the new password already validates as the account's credentials, it
                    // equals the current password and is refused.
                    if (_orgController.ValidateCredentials(username, password, null, false))
                    {
                        recaptchaManager.AddFailedAttempt();
                        return new AuthResultBase<RestorePasswordResultCode>()
                        {
                            IsRecaptchaRequired = recaptchaManager.IsRequired(),
                            Result = RestorePasswordResultCode.CurrentPassword
                        };
                    }

                    if (!_userController.ValidatePasswordPolicy(GetPasswordPolicy(account.ItemId), password))
                    {
                        recaptchaManager.AddFailedAttempt();
                        return new AuthResultBase<RestorePasswordResultCode>()
                        {
                            IsRecaptchaRequired = recaptchaManager.IsRequired(),
                            Result = RestorePasswordResultCode.DontMatchConstraints
                        };
                    }

                    // A negative return from the directory is reported the same way as a policy
                    // mismatch.
                    var setResult = _orgController.SetUserPassword(account.ItemId, account.AccountId, password, true, true);
                    if (setResult < 0)
                    {
                        recaptchaManager.AddFailedAttempt();
                        return new AuthResultBase<RestorePasswordResultCode>()
                        {
                            IsRecaptchaRequired = recaptchaManager.IsRequired(),
                            Result = RestorePasswordResultCode.DontMatchConstraints
                        };
                    }

                    // Only a successful reset removes the restore code and the reissue and send
                    // counters, so one code cannot reset the password twice.
                    SetRestoreCode(account.AccountId, null, null);
                    _memoryCache.Remove(GetAttemptsCountCacheKey(username));
                    _memoryCache.Remove(GetSendAttemptsCountCacheKey(username));
                    recaptchaManager.ResetAttempts();

                    return new AuthResultBase<RestorePasswordResultCode>()
                    {
                        IsRecaptchaRequired = recaptchaManager.IsRequired(),
                        Result = RestorePasswordResultCode.Success
                    };
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    recaptchaManager.AddFailedAttempt();
                    return new AuthResultBase<RestorePasswordResultCode>()
                    {
                        IsRecaptchaRequired = recaptchaManager.IsRequired(),
                        Result = RestorePasswordResultCode.DontMatchConstraints
                    };
                }
            }
        }

        private string RestoreCodeCacheKey(int accountId) => $"WebDav_{accountId}_RestoreCode";

        /// <summary>
        /// The cache holds the channel together with the code for five minutes. A null or empty
        /// token deletes the entry.
        /// </summary>
        private void SetRestoreCode(int accountId, UserPasswordRestoreType? restoreType, string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                _memoryCache.Remove(RestoreCodeCacheKey(accountId));
            }
            else
            {
                _memoryCache.Set(RestoreCodeCacheKey(accountId), new Tuple<UserPasswordRestoreType?, string>(restoreType, token), TimeSpan.FromMinutes(5));
            }
        }

        /// <summary>
        /// Codes stored for the authenticator are confirmed by the OTP service with the
        /// "restore-otp" argument. All other codes are compared with the cached token under the
        /// "restore" guard, keyed by org item and account.
        /// </summary>
        private bool ValidateRestoreCode(int orgItemId, int accountId, string code, string ip)
        {
            var cached = _memoryCache.Get<Tuple<UserPasswordRestoreType?, string>>(RestoreCodeCacheKey(accountId));
            if (cached != null && cached.Item1 == UserPasswordRestoreType.AuthenticatorOtp)
            {
                return _authOtpService.ConfirmAuthOtp(orgItemId, accountId, code, ip, "restore-otp");
            }

            var attemptGuard = new AttemptGuard(_memoryCache, "restore");
            var key = $"org:{orgItemId}:{accountId}";
            if (!attemptGuard.TryBeginAttempt(key, out var clearedDecoy))
            {
                _taskManager.WriteWarning("Too many wrong restore codes: locked for a while");
                return false;
            }
            // A missing or expired entry leaves storedToken null, so no code can match it.
            var storedToken = cached?.Item2;
            if (!string.IsNullOrEmpty(storedToken) && !string.IsNullOrEmpty(code) && ConstantTime.AreEqual(storedToken, code))
            {
                attemptGuard.Reset(key);
                return true;
            }
            // When the guard reports clearedDecoy, a wrong code also deletes the stored code, so a
            // new one must be sent.
            if (clearedDecoy)
            {
                _memoryCache.Remove(RestoreCodeCacheKey(accountId));
            }
            return false;
        }

        /// <summary>
        /// Result is always true, whether the account exists, delivery fails, or the authenticator
        /// is missing. Lockout is reported only through IsLocked.
        /// </summary>
        public AuthResultBase<bool> SendPasswordRestoreCode(string username, UserPasswordRestoreType type, string recaptcha, string ip)
        {
            using (_taskManager.StartTask("WebDavAuth", "SendPasswordRestoreCode", username))
            {
                var recaptchaManager = new RecaptchaManager(username, ip, _memoryCache, _systemController);
                if (!recaptchaManager.ValidateRecaptcha(recaptcha))
                {
                    _taskManager.WriteWarning("Invalid recaptcha: " + recaptchaManager.RejectionReason);
                    return new AuthResultBase<bool>()
                    {
                        IsRecaptchaRequired = true,
                        Result = true
                    };
                }

                var cacheKeyUsername = GetSendAttemptsCountCacheKey(username);
                var sendAttempts = _memoryCache.Get<int>(cacheKeyUsername);

                // Without an IP, only the per-username limit applies.
                var cacheKeyIp = string.IsNullOrEmpty(ip) ? null : GetSendAttemptsCountCacheKeyByIp(ip);
                var ipAttempts = cacheKeyIp == null ? 0 : _memoryCache.Get<int>(cacheKeyIp);

                if (sendAttempts >= MaxPasswordRestoreSendAttempts || ipAttempts >= MaxPasswordRestoreSendAttemptsPerIp)
                {
                    _taskManager.WriteWarning("Password restore code requests exceeded the attempts threshold; temporarily locked");
                    return new AuthResultBase<bool>()
                    {
                        IsLocked = true,
                        Result = true
                    };
                }

                // Counters go up before the account lookup, so requests for unknown user names
                // also count toward both limits.
                _memoryCache.Set(cacheKeyUsername, sendAttempts + 1, DateTimeOffset.Now.Add(PasswordRestoreSendLockoutWindow));
                if (cacheKeyIp != null)
                {
                    _memoryCache.Set(cacheKeyIp, ipAttempts + 1, DateTimeOffset.Now.Add(PasswordRestoreSendLockoutWindow));
                }

                var account = _orgController.GetAccountByUserPrincipalName(username);

                if (account == null)
                {
                    // Pacing mirrors real sends so both branches take roughly the same time.
                    global::System.Threading.Thread.Sleep(global::System.Security.Cryptography.RandomNumberGenerator.GetInt32(300, 700));
                    return new AuthResultBase<bool>()
                    {
                        Result = true
                    };
                }

                var pincode = GenerateSixDigitCode();

                // Delivery errors are logged and swallowed; the code is still stored below, so the
                // flow goes on as if it were sent.
                try
                {
                    if (type == UserPasswordRestoreType.Email)
                    {
                        var enrichedAccount = _orgController.GetUserGeneralSettingsWithExtraData(account.ItemId, account.AccountId) ?? account;
                        _orgController.SendResetUserPasswordPincodeEmail(enrichedAccount, pincode, ip);
                    }
                    else if (type == UserPasswordRestoreType.Sms)
                    {
                        var enrichedAccount = _orgController.GetUserGeneralSettingsWithExtraData(account.ItemId, account.AccountId) ?? account;
                        _orgController.SendResetUserPasswordPincodeSms(enrichedAccount, pincode, ip);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }

                // No message is sent for the authenticator. With no stored OTP, the method returns
                // before SetRestoreCode, and any earlier restore code stays in place.
                if (type == UserPasswordRestoreType.AuthenticatorOtp)
                {
                    var storedOtp = _authOtpService.GetAuthOtp(account.ItemId, account.AccountId);
                    if (storedOtp == null)
                    {
                        _taskManager.WriteWarning("Authenticator OTP is not configured for user");
                        return new AuthResultBase<bool>() { Result = true };
                    }

                    pincode = storedOtp.Code;
                }

                // Storing the type matters because ValidateRestoreCode sends authenticator entries
                // to the OTP service instead of comparing tokens.
                SetRestoreCode(account.AccountId, type, pincode);
                // A new code resets the wrong-code guard and the reissue counter, so earlier
                // failures do not count against it.
                new AttemptGuard(_memoryCache, "restore").Reset($"org:{account.ItemId}:{account.AccountId}");
                _memoryCache.Remove(GetAttemptsCountCacheKey(username));
                recaptchaManager.ResetAttempts();
                return new AuthResultBase<bool>()
                {
                    Result = true
                };
            }
        }
        #endregion
    }
}
