/*
 * Authenticates users and manages what they are issued: external (Azure AD) sign-in and peer
 * binding, password login with captcha, lockout, expiry and two-factor checks, and JWT access and
 * refresh tokens for browsers, OAuth-style code exchange and the Desktop Agent. Refresh tokens,
 * auth tokens and external tokens are all random values whose hash and salt alone go into the
 * database. A presented token is therefore found by verifying it against stored rows, not by a
 * lookup. The shared in-memory cache holds authorization codes, external login sessions, audit log
 * rate counters and the failed-attempt state used by RecaptchaManager and AttemptGuard. Password
 * restore, invite-link and audit log entry points follow one pattern: validate the captcha, do the
 * work, then reset or add a failed attempt depending on success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ES = global::TalleRex.EnterpriseServer;
using TalleRex.Base.Utilities;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExternalLogin;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.Common;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using System.Security.Claims;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.WindowsAgent;

namespace TalleRex.EnterpriseServer.Code.Auth
{
    public partial class AuthController : IAuthController
    {
        /// <summary>
        /// Each public operation opens a task scope on this manager, and the warnings and errors
        /// written inside it go to that scope; these are the only record of why a request was
        /// refused.
        /// </summary>
        private readonly ITaskManager _taskManager;
        private readonly ISystemController _systemController;
        private readonly IUserController _userController;
        /// <summary>
        /// Process-local cache shared by several flows: authorization codes (5 minutes), external
        /// login sessions (10 minutes), per-minute audit log counters, and the attempt state kept
        /// by RecaptchaManager, AttemptGuard and the hash verification helpers. A second server
        /// process does not see these entries.
        /// </summary>
        private readonly IMemoryCache _memoryCache;
        /// <summary>
        /// Every helper creates and disposes its own context and saves before returning. A
        /// multi-step flow therefore commits each step separately rather than in one transaction.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        private readonly MicrosoftExternalLoginController _msExternalLoginController;
        private readonly IEcommerceController _ecommerceController;
        private readonly SecurityContext _securityContext;
        private readonly IDataProvider _dataProvider;
        private readonly IBackgroundController _backgroundController;
        private readonly IAuthOtpService _authOtpService;
        private readonly IOrganizationController _orgController;
        /// <summary>
        /// Its IsEnabled flag is checked before tokens are issued from a password or an
        /// authorization code. The refresh path calls GenerateAccessToken inside a try block
        /// instead.
        /// </summary>
        private readonly IJwtTokenService _jwtTokenService;
        private readonly Defer<IWindowsAgentController> _windowsAgentController;

        /// <summary>
        /// Prefix for the captcha warning in Login and GetPasswordRestoreTypes; the other captcha
        /// checks write the same words as a literal.
        /// </summary>
        private const string InvalidRecaptchaWarning = "Invalid recaptcha";
        /// <summary>
        /// Passed to RecaptchaManager in place of a user name by the two invite-link methods, so
        /// their failed attempts are counted under this one fixed id together with the caller's IP
        /// rather than per account.
        /// </summary>
        private const string InviteCodeCaptchaId = "#inviteCode#";

        /// <summary>
        /// The three length caps are applied by SanitizeAuditLogText: task and item names are cut
        /// to 100 characters and messages to 8000, before trimming.
        /// </summary>
        private const int AuditLogTaskNameMaxLength = 100;
        private const int AuditLogItemNameMaxLength = 100;
        private const int AuditLogMessageMaxLength = 8000;

        // Per-minute cap on client (ES.Source.Desktop / ES.Source.Browser) audit log writes; the rest of a minute is dropped.
        private const int ClientAuditLogWritesPerMinute = 120;
        /// <summary>
        /// Applies to every AuditLogSource other than Desktop and Browser.
        /// </summary>
        private const int ServerAuditLogWritesPerMinute = 1000;
        /// <summary>
        /// Static, so every instance of this controller in the process serialises the
        /// read-increment-write of the shared per-minute counter through one lock.
        /// </summary>
        private static readonly object _auditLogRateLock = new object();

        /// <summary>
        /// Only stores the injected dependencies; nothing is validated or called here.
        /// </summary>
        public AuthController(ITaskManager taskManager,
            ISystemController systemController,
            IUserController userController,
            IMemoryCache memoryCache,
            IDbContextFactory dbContextFactory,
            MicrosoftExternalLoginController msExternalLoginController,
            IEcommerceController ecommerceController,
            SecurityContext securityContext,
            IDataProvider dataProvider,
            IBackgroundController backgroundController,
            IAuthOtpService authOtpService,
            IOrganizationController orgController,
            IJwtTokenService jwtTokenService,
            Defer<IWindowsAgentController> windowsAgentController)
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
            _jwtTokenService = jwtTokenService;
            _windowsAgentController = windowsAgentController;
        }

        /// <summary>
        ///     Get external login challenge url (e.g. link to account login form on external site)
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="externalLoginType"></param>
        /// <returns></returns>
        public string GetExternalLoginChallengeUrl(ExternalLoginDest destination, ExternalLoginType externalLoginType)
        {
            // Throws NotSupportedException for any login type other than AzureAD.
            IExternalLoginController externalLoginController = GetExternalLoginController(externalLoginType);

            return externalLoginController.GetChallengeUrl(destination);
        }

        /// <summary>
        /// Return user identity
        /// </summary>
        /// <param name="dest"></param>
        /// <param name="type"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public ExternalLoginResponse GetExternalLoginIdentity(ExternalLoginDest dest, ExternalLoginType type, KeyValue[] args)
        {
            // Only the redirection exception is turned into a response (RedirectUrl set, Identity
            // empty); any other exception from the provider propagates to the caller.
            try
            {
                IExternalLoginController externalLoginController = GetExternalLoginController(type);
                string identity = externalLoginController.GetExternalLoginData(dest, args);
                return new ExternalLoginResponse { Identity = identity };
            }
            catch (ExternalLoginNeedRedirectionException ex)
            {
                return new ExternalLoginResponse { RedirectUrl = ex.Url };
            }
        }

        /// <summary>
        /// The single mapping point from login type to provider; AzureAD is the only supported
        /// value, and every public external login method goes through here.
        /// </summary>
        private IExternalLoginController GetExternalLoginController(ExternalLoginType externalLoginType)
        {
            switch (externalLoginType)
            {
                case ExternalLoginType.AzureAD:
                    return _msExternalLoginController;
                default:
                    throw new NotSupportedException();
            }
        }

        public bool IsExternalLoginEnabled(ExternalLoginDest destination, ExternalLoginType externalLoginType)
        {
            return GetExternalLoginController(externalLoginType).IsEnabled(destination);
        }

        /// <summary>
        /// Returns external login logout url (To redirect user to in portal)
        /// </summary>
        /// <param name="externalLoginType"></param>
        /// <returns></returns>
        public string GetExternalLoginLogoutUrl(ExternalLoginType externalLoginType)
        {
            return GetExternalLoginController(externalLoginType).LogoutUrl;
        }

        /// <summary>
        /// Creates a random GUID token and stores only its hash and salt, with an expiry of
        /// AuthConsts.TokenExpirationTime from now. The raw value is returned once. Because the
        /// user row's fields are overwritten, a new login replaces any previous auth token for that
        /// user.
        /// </summary>
        private string IssueUserAuthToken(int userId)
        {
            var token = SecurityUtils.CreateSecureGuid().ToString();
            var hash = CryptoUtils.CreatePasswordHash(token, _systemController.GetPasswordHashLength());

            using (var ctx = _dbContextFactory.Create())
            {
                var user = ctx.Users.Find(userId);
                user.AuthToken = hash.PasswordHash;
                user.AuthTokenSalt = hash.Salt;
                user.AuthTokenExpirationDate = DateTime.UtcNow.Add(AuthConsts.TokenExpirationTime);
                ctx.SaveChanges();

                return token;
            }
        }

        /// <summary>
        /// Same scheme as IssueUserAuthToken, but for the external token used to finish an external
        /// login. If the user row is missing, nothing is stored and a token is still returned.
        /// </summary>
        private string IssueUserExternalToken(int userId)
        {
            using (var ctx = _dbContextFactory.Create())
            {
                var token = SecurityUtils.CreateSecureGuid().ToString();
                var hash = CryptoUtils.CreatePasswordHash(token, _systemController.GetPasswordHashLength());

                var user = ctx.Users.Find(userId);
                if (user != null)
                {
                    user.ExternalToken = hash.PasswordHash;
                    user.ExternalTokenSalt = hash.Salt;
                    user.ExternalTokenExpirationDate = DateTime.UtcNow.Add(AuthConsts.ExternalTokenExpirationTime);
                }
                ctx.SaveChanges();

                return token;
            }
        }

        /// <summary>
        /// Used after a successful Login to drop the external token that carried it, and also on
        /// peers sharing an email when one of them is chosen.
        /// </summary>
        private void ClearUserExternalToken(int userId)
        {
            using (EnterpriseServerContext ctx = _dbContextFactory.Create())
            {
                var user = ctx.Users.Find(userId);
                if (user != null)
                {
                    user.ExternalToken = null;
                    user.ExternalTokenSalt = null;
                    user.ExternalTokenExpirationDate = null;
                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Called only by IsMfaPassed, which makes the stored MFA-passed flag a one-shot value.
        /// </summary>
        private void ClearUserMfaPassed(int userId)
        {
            using (EnterpriseServerContext ctx = _dbContextFactory.Create())
            {
                var user = ctx.Users.Find(userId);
                if (user != null)
                {
                    user.MfaPassed = null;
                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Password-based JWT issue. The order is: JWT enabled, user exists, lockout recalculation,
        /// lock and status checks, password, second factor, counter reset, then token creation.
        /// Every failure before the second factor returns the same InvalidCredentials response, so
        /// callers cannot tell a missing, locked or inactive account from a wrong password.
        /// </summary>
        public JwtTokenResponse IssueJwtToken(JwtTokenRequest request, string ip)
        {
            using (_taskManager.StartTask("AUTH", "IssueJwtToken", request.Username))
            {
                if (!_jwtTokenService.IsEnabled)
                {
                    _taskManager.WriteWarning("JWT authentication is not enabled");
                    return new JwtTokenResponse { Result = JwtAuthResultCode.JwtNotEnabled, ErrorMessage = "JWT authentication is not enabled or configured" };
                }

                // Find user by username
                UserInfoInternal user = _userController.GetUserByUsernameInternally(request.Username);
                if (user == null)
                {
                    _taskManager.WriteWarning("User not found");
                    // Hashes the supplied password and discards the result, so the unknown-user
                    // path does hashing work comparable to a real password check. A null password
                    // is hashed as an empty string.
                    CryptoUtils.CreatePasswordHash(request.Password ?? string.Empty, _systemController.GetPasswordHashLength());
                    return InvalidCredentials();
                }

                // Get password policy for account lockout
                UserPasswordPolicyExtended passwordPolicy = null;
                // Lockout is only tracked for users with an enforced policy. Missing policy values
                // become -1 when passed to RecalcUserLockout, and the user is then reloaded so
                // that LoginStatus reflects any lock that expired or was imposed.
                if (user.HasEnforcedPolicy)
                {
                    passwordPolicy = UserPasswordPolicyHelper.ParseUserPasswordPolicy(
                        _userController.GetUserSettings(user.UserId, UserSettings.TalleRex_POLICY)["PasswordPolicy"] ?? "");
                    _dataProvider.RecalcUserLockout(user.UserId,
                        passwordPolicy.AccountLockoutDuration ?? -1,
                        passwordPolicy.AccountLockoutThreshold ?? -1,
                        passwordPolicy.AccountLockoutResetCounterAfter ?? -1);

                    // Reload user to check lockout status
                    user = _userController.GetUserByUsernameInternally(request.Username);
                }

                // Check if account is locked
                if (user.LoginStatus != UserLoginStatus.Enabled)
                {
                    _taskManager.WriteWarning("Account is locked");
                    return InvalidCredentials();
                }

                // Check if user status is active
                if (user.Status != UserStatus.Active)
                {
                    _taskManager.WriteWarning($"User status is not Active: {user.Status}");
                    return InvalidCredentials();
                }

                // Verify password
                if (!IsPasswordValid(user, request.Password, false))
                {
                    if (user != null && user.HasEnforcedPolicy && passwordPolicy != null &&
                        passwordPolicy.AccountLockoutThreshold != null &&
                        passwordPolicy.AccountLockoutThreshold >= 0)
                    {
                        _dataProvider.UpdateUserFailedLoginAttempt(user.UserId, passwordPolicy.AccountLockoutThreshold ?? -1, false);
                    }
                    _taskManager.WriteWarning("Invalid password");
                    return InvalidCredentials();
                }

                // Handle two-factor authentication if enabled
                if (user.GetTwoFactorProviderTyped() != TwoFactorProvider.None)
                {
                    // With no code supplied, a code is generated and sent (or the authenticator
                    // secret checked) and the caller must repeat the request with TwoFactorCode.
                    // SendTwoFactorCode's own AuthResult, including its NoAuthenticatorOtpId case,
                    // is discarded here.
                    if (string.IsNullOrEmpty(request.TwoFactorCode))
                    {
                        SendTwoFactorCode(user, user.GetTwoFactorProviderTyped());
                        _taskManager.Write("Two factor code required");
                        return new JwtTokenResponse
                        {
                            Result = JwtAuthResultCode.TwoFactorRequired,
                            ErrorMessage = "Two-factor authentication code required"
                        };
                    }

                    // Verify 2FA code
                    var authLogin = new AuthLogin
                    {
                        Login = request.Username,
                        TwoFactorCode = request.TwoFactorCode,
                        Ip = ip
                    };
                    TwoFactorProvider twoFactorTypeProvider = user.GetTwoFactorProviderTyped();
                    if (!VerifyTwoFactorCode(authLogin, user, twoFactorTypeProvider))
                    {
                        _taskManager.WriteWarning("Invalid two factor code");
                        // A wrong second-factor code counts toward account lockout exactly like a
                        // wrong password.
                        CountFailedTwoFactor(user, passwordPolicy);
                        return new JwtTokenResponse
                        {
                            Result = JwtAuthResultCode.InvalidTwoFactor,
                            ErrorMessage = "Invalid two-factor authentication code"
                        };
                    }

                    // Clear 2FA token after successful verification
                    _userController.ChangeUserTwoFactorToken(user.Id, null);
                }

                // Unlock account if lockout enabled (successful login)
                if (user.HasEnforcedPolicy)
                {
                    // A threshold of -1 with the reset flag clears the failed-attempt counter once
                    // the login has fully succeeded.
                    _dataProvider.UpdateUserFailedLoginAttempt(user.UserId, -1, true);
                }

                // Generate tokens
                string accessToken = _jwtTokenService.GenerateAccessToken(user);
                string refreshToken = _jwtTokenService.GenerateRefreshToken();

                // Store refresh token in database
                StoreJwtRefreshToken(user.UserId, refreshToken, null, ip);

                _taskManager.Write("JWT token issued successfully");

                _dataProvider.SetUserLastLogin(user.Id);

                // The expiry times are recomputed from the AuthConsts durations rather than read
                // from the token. For a peer, EffectiveUserId is the owner's id, so callers act on
                // the owner's data.
                return new JwtTokenResponse
                {
                    Result = JwtAuthResultCode.Success,
                    AccessToken = accessToken,
                    RefreshToken = refreshToken,
                    AccessTokenExpires = DateTime.UtcNow.Add(AuthConsts.JwtAccessTokenExpiration),
                    RefreshTokenExpires = DateTime.UtcNow.Add(AuthConsts.JwtRefreshTokenExpiration),
                    UserId = user.UserId,
                    Username = user.UserName,
                    Email = user.Email,
                    Role = _securityContext.ResolveEffectiveRole(user),
                    IsPeer = user.IsPeer,
                    OwnerId = user.OwnerId,
                    PeerRoleId = user.PeerRoleId,
                    EffectiveUserId = user.IsPeer ? user.OwnerId : user.UserId
                };
            }
        }

        /// <summary>
        /// Shared by every pre-second-factor refusal in IssueJwtToken.
        /// </summary>
        private static JwtTokenResponse InvalidCredentials()
        {
            // Anti-enumeration: the status of a user that exists but is not active/unlocked is never returned.
            return new JwtTokenResponse { Result = JwtAuthResultCode.InvalidCredentials, ErrorMessage = "Invalid username or password" };
        }

        /// <summary>
        /// Counts a failed attempt under the same condition as a wrong password: enforced policy
        /// with a non-negative lockout threshold.
        /// </summary>
        private void CountFailedTwoFactor(UserInfoInternal user, UserPasswordPolicyExtended passwordPolicy)
        {
            if (user != null && user.HasEnforcedPolicy && passwordPolicy != null &&
                passwordPolicy.AccountLockoutThreshold != null &&
                passwordPolicy.AccountLockoutThreshold >= 0)
            {
                _dataProvider.UpdateUserFailedLoginAttempt(user.UserId, passwordPolicy.AccountLockoutThreshold ?? -1, false);
            }
        }

        /// <summary>
        /// Ordinal prefix test on the stored DeviceInfo. "DesktopAgent|&lt;upn&gt;" matches, while
        /// null, empty or any other value does not.
        /// </summary>
        private static bool IsDesktopAgentToken(string deviceInfo)
        {
            return !string.IsNullOrEmpty(deviceInfo)
                && deviceInfo.StartsWith(DesktopAgentDeviceInfoPrefix, StringComparison.Ordinal);
        }

        /// <summary>
        /// Browser/SSO refresh: exchanges a <c>UserJwtRefreshTokens</c> row for new access + refresh tokens.
        /// The row must not carry <see cref="DesktopAgentDeviceInfoPrefix"/> in <c>DeviceInfo</c> (desktop agent rows).
        /// </summary>
        public JwtTokenResponse RefreshJwtToken(string refreshToken, string ip)
        {
            return RefreshJwtTokenCore(refreshToken, ip, desktopAgent: false);
        }

        /// <summary>
        /// Desktop Agent refresh: same as <see cref="RefreshJwtToken"/> but only accepts rows written by
        /// <see cref="GenerateRefreshTokenForUser"/> (org UPN in <c>DeviceInfo</c>). The returned
        /// <c>Username</c> is set from that UPN, and no access token is issued.
        /// </summary>
        public JwtTokenResponse RefreshDeviceAgentToken(string refreshToken, string ip)
        {
            return RefreshJwtTokenCore(refreshToken, ip, desktopAgent: true);
        }

        /// <summary>
        /// Validates and rotates a refresh token. It resolves the stored row, checks that the row
        /// kind matches the endpoint, reloads the user, revokes the presented row and stores a new
        /// one. Each refresh token can therefore be exchanged once.
        /// </summary>
        private JwtTokenResponse RefreshJwtTokenCore(string refreshToken, string ip, bool desktopAgent)
        {
            using (_taskManager.StartTask("AUTH", desktopAgent ? "RefreshDeviceAgentToken" : "RefreshJwtToken"))
            {
                // Rows that are revoked or past ExpiresAt are never matched, so an expired token
                // gives the same InvalidRefreshToken result as an unknown one.
                var resolution = ValidateAndGetUserIdByRefreshToken(refreshToken);
                int? userId = resolution.userId;
                int? tokenRecordId = resolution.tokenRecordId;
                string deviceInfo = resolution.deviceInfo;

                if (userId.HasValue && tokenRecordId.HasValue)
                {
                    // Gate by endpoint kind: a token is only accepted by the refresh endpoint it was issued for.
                    bool storedAsDesktopAgent = IsDesktopAgentToken(deviceInfo);
                    // A desktop-agent row presented to the browser endpoint, or the reverse, is
                    // handled by nulling userId. The caller then gets the generic invalid-token
                    // response, not a distinct error.
                    if (storedAsDesktopAgent != desktopAgent)
                    {
                        _taskManager.WriteWarning("Refresh token is not valid for this operation");
                        userId = null;
                    }
                }

                if (!userId.HasValue || !tokenRecordId.HasValue)
                {
                    _taskManager.WriteWarning("Invalid or expired refresh token");
                    return new JwtTokenResponse { Result = JwtAuthResultCode.InvalidRefreshToken, ErrorMessage = "Invalid or expired refresh token" };
                }

                UserInfoInternal user = _userController.GetUserInternally(userId.Value);
                if (user == null)
                {
                    return new JwtTokenResponse { Result = JwtAuthResultCode.UserNotFound, ErrorMessage = "User not found" };
                }

                // Revocation happens after these checks, so a token presented for a missing,
                // inactive or locked account is left unrevoked.
                if (user.Status != UserStatus.Active || user.LoginStatus != UserLoginStatus.Enabled)
                {
                    return new JwtTokenResponse { Result = JwtAuthResultCode.AccountNotActive, ErrorMessage = "Account is not active or is locked" };
                }

                // The old row is revoked before the replacement is stored. If storing then fails,
                // the caller holds no valid refresh token.
                RevokeRefreshTokenById(tokenRecordId.Value);

                string newAccess = null;
                // Desktop agent refreshes never get an access token. For browser refreshes, a
                // generation failure is logged and the response still succeeds, with a null
                // AccessToken and a rotated refresh token.
                if (!desktopAgent)
                {
                    try
                    {
                        newAccess = _jwtTokenService.GenerateAccessToken(user);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteWarning("GenerateAccessToken skipped (ES JWT not configured): " + ex.Message);
                    }
                }
                string newRefresh = _jwtTokenService.GenerateRefreshToken();
                // The new row copies the old DeviceInfo, so the desktop-agent tag and its UPN
                // survive every rotation. The IP is updated to the current caller.
                StoreJwtRefreshToken(user.UserId, newRefresh, deviceInfo, ip);

                // Desktop Agent rows carry the org UPN in DeviceInfo ("DesktopAgent|<upn>"); other rows keep the account's user name.
                string effectiveUsername = user.UserName;
                if (desktopAgent)
                {
                    // The prefix is 13 characters, so for "DesktopAgent|<upn>" the substring from
                    // index 13 is the UPN. This branch runs only when the gate above confirmed the
                    // prefix.
                    effectiveUsername = deviceInfo.Substring(DesktopAgentDeviceInfoPrefix.Length);
                    _taskManager.Write($"Device auth refresh: using org UPN '{effectiveUsername}' from DeviceInfo");
                }

                _taskManager.Write("JWT token refreshed successfully");

                return new JwtTokenResponse
                {
                    Result = JwtAuthResultCode.Success,
                    AccessToken = newAccess,
                    RefreshToken = newRefresh,
                    AccessTokenExpires = DateTime.UtcNow.Add(AuthConsts.JwtAccessTokenExpiration),
                    RefreshTokenExpires = DateTime.UtcNow.Add(AuthConsts.JwtRefreshTokenExpiration),
                    UserId = user.UserId,
                    Username = effectiveUsername,
                    Email = user.Email,
                    Role = _securityContext.ResolveEffectiveRole(user),
                    IsPeer = user.IsPeer,
                    OwnerId = user.OwnerId,
                    PeerRoleId = user.PeerRoleId,
                    EffectiveUserId = user.IsPeer ? user.OwnerId : user.UserId
                };
            }
        }

        /// <summary>
        /// Revokes every non-revoked refresh row of the user, desktop-agent rows included, and
        /// stamps each with the same revocation time. It returns true also when there was nothing
        /// to revoke; false means an exception was logged.
        /// </summary>
        public bool RevokeJwtRefreshToken(int userId)
        {
            using (_taskManager.StartTask("AUTH", "RevokeJwtRefreshToken", userId.ToString()))
            {
                try
                {
                    using (var ctx = _dbContextFactory.Create())
                    {
                        var tokens = ctx.UserJwtRefreshTokens
                            .Where(t => t.UserId == userId && !t.IsRevoked)
                            .ToList();

                        if (tokens.Count == 0)
                        {
                            _taskManager.Write("No active refresh tokens found");
                            return true;
                        }

                        foreach (var token in tokens)
                        {
                            token.IsRevoked = true;
                            token.RevokedAt = DateTime.UtcNow;
                        }

                        ctx.SaveChanges();
                        _taskManager.Write($"Revoked {tokens.Count} JWT refresh token(s)");
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Revoke a JWT refresh token by its raw value
        /// </summary>
        /// <param name="refreshToken">The raw refresh token value</param>
        /// <returns>True if the token was revoked successfully, false otherwise</returns>
        public bool RevokeJwtRefreshTokenByValue(string refreshToken)
        {
            using (_taskManager.StartTask("AUTH", "RevokeJwtRefreshTokenByValue"))
            {
                try
                {
                    // The lookup ignores expired rows, so an expired token returns false here just
                    // like an unknown or already revoked one. The row kind is not checked, so
                    // either endpoint's tokens can be revoked.
                    var (userId, tokenId, _) = ValidateAndGetUserIdByRefreshToken(refreshToken);
                    if (!tokenId.HasValue)
                    {
                        _taskManager.WriteWarning("Token not found or already revoked");
                        return false;
                    }

                    RevokeRefreshTokenById(tokenId.Value);
                    _taskManager.Write("JWT refresh token revoked");
                    return true;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Issue JWT tokens for impersonation - bypasses password verification
        /// </summary>
        /// <param name="userId">The user ID to impersonate</param>
        /// <returns>JWT tokens for the impersonated user</returns>
        public JwtTokenResponse IssueJwtTokenForUser(int userId)
        {
            // Issues tokens without password, second factor or lockout recalculation. Unlike
            // IssueJwtToken, it reports locked and inactive accounts with their own result codes,
            // and it stores the refresh row with no DeviceInfo or IP and does not update the last
            // login.
            using (_taskManager.StartTask("AUTH", "IssueJwtTokenForUser", userId.ToString()))
            {
                if (!_jwtTokenService.IsEnabled)
                {
                    _taskManager.WriteWarning("JWT authentication is not enabled");
                    return new JwtTokenResponse { Result = JwtAuthResultCode.JwtNotEnabled, ErrorMessage = "JWT authentication is not enabled or configured" };
                }

                UserInfoInternal user = _userController.GetUserInternally(userId);
                if (user == null)
                {
                    _taskManager.WriteWarning($"User not found: {userId}");
                    return new JwtTokenResponse { Result = JwtAuthResultCode.UserNotFound, ErrorMessage = "User not found" };
                }

                if (user.LoginStatus != UserLoginStatus.Enabled)
                {
                    _taskManager.WriteWarning("Account is locked");
                    return new JwtTokenResponse { Result = JwtAuthResultCode.AccountLocked, ErrorMessage = "Account is locked" };
                }

                if (user.Status != UserStatus.Active)
                {
                    _taskManager.WriteWarning($"User status is not Active: {user.Status}");
                    return new JwtTokenResponse { Result = JwtAuthResultCode.AccountNotActive, ErrorMessage = $"Account is not active (status: {user.Status})" };
                }

                string accessToken = _jwtTokenService.GenerateAccessToken(user);
                string refreshToken = _jwtTokenService.GenerateRefreshToken();

                StoreJwtRefreshToken(user.UserId, refreshToken);

                _taskManager.Write("JWT token issued for user " + user.UserName + " (impersonation)");

                return new JwtTokenResponse
                {
                    Result = JwtAuthResultCode.Success,
                    AccessToken = accessToken,
                    RefreshToken = refreshToken,
                    AccessTokenExpires = DateTime.UtcNow.Add(AuthConsts.JwtAccessTokenExpiration),
                    RefreshTokenExpires = DateTime.UtcNow.Add(AuthConsts.JwtRefreshTokenExpiration),
                    UserId = user.UserId,
                    Username = user.UserName,
                    Email = user.Email,
                    Role = _securityContext.ResolveEffectiveRole(user),
                    IsPeer = user.IsPeer,
                    OwnerId = user.OwnerId,
                    PeerRoleId = user.PeerRoleId,
                    EffectiveUserId = user.IsPeer ? user.OwnerId : user.UserId
                };
            }
        }

        /// <summary>
        /// Generate a refresh token for an organization user (device authorization e.g. Desktop Agent).
        /// The token is stored for the owner of the user's package and tagged with the user principal name.
        /// </summary>
        /// <param name="username">The organizational user principal name</param>
        /// <returns>JWT response containing the refresh token for the organization user</returns>
        public JwtTokenResponse GenerateRefreshTokenForUser(string username)
        {
            // Maps an organization UPN to the owner of that account's package, then issues a
            // refresh token owned by that user and tagged "DesktopAgent|" plus the UPN. Only
            // RefreshDeviceAgentToken will accept the token.
            using (_taskManager.StartTask("AUTH", "GenerateRefreshTokenForUser", username))
            {
                // Step 1: Find the organizational user by UPN
                var orgUser = _orgController.GetAccountByUserPrincipalName(username);
                if (orgUser == null)
                {
                    _taskManager.WriteWarning("Organizational user not found by UPN: " + username);
                    return new JwtTokenResponse { Result = JwtAuthResultCode.UserNotFound, ErrorMessage = "Organizational user not found" };
                }
                _taskManager.Write($"Resolved UPN '{username}' to org account {orgUser.AccountId} in package {orgUser.PackageId}");

                // Step 2: Find the owner of the user's package
                int packageOwnerId;
                using (var ctx = _dbContextFactory.Create())
                {
                    // FirstOrDefault on an int projection yields 0 when no package row matches,
                    // which is why 0 below is treated as "not found".
                    packageOwnerId = ctx.Packages
                        .Where(p => p.PackageID == orgUser.PackageId)
                        .Select(p => p.UserID)
                        .FirstOrDefault();
                }

                if (packageOwnerId == 0)
                {
                    _taskManager.WriteWarning($"Package {orgUser.PackageId} not found or has no owner");
                    return new JwtTokenResponse { Result = JwtAuthResultCode.UserNotFound, ErrorMessage = "Package owner not found" };
                }

                // Step 3: Check the package owner account
                UserInfoInternal user = _userController.GetUserInternally(packageOwnerId);
                if (user == null)
                {
                    return new JwtTokenResponse { Result = JwtAuthResultCode.UserNotFound, ErrorMessage = "Package owner user not found" };
                }

                if (user.LoginStatus != UserLoginStatus.Enabled)
                {
                    return new JwtTokenResponse { Result = JwtAuthResultCode.AccountLocked, ErrorMessage = "Package owner account is locked" };
                }

                if (user.Status != UserStatus.Active)
                {
                    return new JwtTokenResponse { Result = JwtAuthResultCode.AccountNotActive, ErrorMessage = $"Package owner account is not active (status: {user.Status})" };
                }

                // Step 4: Generate and store refresh token, tagged with the org UPN
                string refreshToken = _jwtTokenService.GenerateRefreshToken();
                // The UPN written after the prefix is what RefreshJwtTokenCore later returns as
                // Username on every desktop-agent refresh.
                StoreJwtRefreshToken(user.UserId, refreshToken, DesktopAgentDeviceInfoPrefix + username);

                _taskManager.Write($"Refresh token generated for org user {username} (package owner: {user.UserName}, device auth)");

                // Only a refresh token is returned. No access token is issued, and Username is the
                // organization UPN rather than the owner's user name.
                return new JwtTokenResponse
                {
                    Result = JwtAuthResultCode.Success,
                    RefreshToken = refreshToken,
                    RefreshTokenExpires = DateTime.UtcNow.Add(AuthConsts.JwtRefreshTokenExpiration),
                    UserId = user.UserId,
                    Username = username
                };
            }
        }

        /// <summary>
        /// Hashes the refresh token with the password-hash routine and keeps only hash and salt, so
        /// a later lookup must verify the raw value against each stored row. Expiry is
        /// AuthConsts.JwtRefreshTokenExpiration from now; DeviceInfo and IP default to null.
        /// </summary>
        private void StoreJwtRefreshToken(int userId, string refreshToken, string deviceInfo = null, string ipAddress = null)
        {
            using (var ctx = _dbContextFactory.Create())
            {
                var tokenHash = CryptoUtils.CreatePasswordHash(refreshToken, _systemController.GetPasswordHashLength());

                var tokenEntity = new UserJwtRefreshTokensEntity
                {
                    UserId = userId,
                    TokenHash = tokenHash.PasswordHash,
                    TokenSalt = tokenHash.Salt,
                    DeviceInfo = deviceInfo,
                    IpAddress = ipAddress,
                    CreatedAt = DateTime.UtcNow,
                    ExpiresAt = DateTime.UtcNow.Add(AuthConsts.JwtRefreshTokenExpiration),
                    IsRevoked = false
                };

                ctx.UserJwtRefreshTokens.Add(tokenEntity);
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// Loads all non-revoked, unexpired rows for every user and verifies the raw token against
        /// each in turn. The first match wins, and the cost grows with the number of live tokens.
        /// (null, null, null) means no row matched.
        /// </summary>
        private (int? userId, int? tokenRecordId, string deviceInfo) ValidateAndGetUserIdByRefreshToken(string refreshToken)
        {
            using (var ctx = _dbContextFactory.Create())
            {
                var tokens = ctx.UserJwtRefreshTokens
                    .Where(t => !t.IsRevoked && t.ExpiresAt > DateTime.UtcNow)
                    .ToList();

                foreach (var token in tokens)
                {
                    if (CryptoUtils.VerifyPassword(refreshToken, token.TokenHash, token.TokenSalt, _memoryCache))
                    {
                        return (token.UserId, token.Id, token.DeviceInfo);
                    }
                }

                return (null, null, null);
            }
        }

        private const string DesktopAgentDeviceInfoPrefix = "DesktopAgent|";

        /// <summary>
        /// Missing rows are ignored silently, and revoking an already revoked row only updates its
        /// RevokedAt.
        /// </summary>
        private void RevokeRefreshTokenById(int tokenId)
        {
            using (var ctx = _dbContextFactory.Create())
            {
                var token = ctx.UserJwtRefreshTokens.Find(tokenId);
                if (token != null)
                {
                    token.IsRevoked = true;
                    token.RevokedAt = DateTime.UtcNow;
                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// The code is a GUID in "N" format (32 hex digits). It is kept in the process cache for 5
        /// minutes, bound to the user, client id and redirect URI checked by ExchangeCode.
        /// </summary>
        public string CreateAuthorizationCode(int userId, string clientId, string redirectUri)
        {
            var code = Guid.NewGuid().ToString("N");
            var authCode = new ES::Base.OAuth.AuthCode
            {
                UserId = userId,
                ClientId = clientId,
                RedirectUri = redirectUri
            };
            _memoryCache.Set("auth_code_" + code, authCode, TimeSpan.FromMinutes(5));
            return code;
        }

        /// <summary>
        /// Redeems a code issued by CreateAuthorizationCode. It checks that the code exists and
        /// that the client id (exact) and redirect URI (case-insensitive) match what was stored,
        /// then removes the code before issuing tokens, so each code works once.
        /// </summary>
        public JwtTokenResponse ExchangeCode(string code, string clientId, string redirectUri)
        {
            using (_taskManager.StartTask("AUTH", "ExchangeAuthorizationCode", clientId))
            {
                var key = "auth_code_" + code;
                if (!_memoryCache.TryGetValue(key, out ES::Base.OAuth.AuthCode authCode))
                {
                    _taskManager.WriteWarning("Authorization code not found or expired (client_id: " + clientId
                        + "). The code was issued more than 5 minutes ago, was already redeemed, or this Enterprise Server process is not the one that issued it (recycle, or a second instance).");
                    return new JwtTokenResponse { Result = JwtAuthResultCode.InvalidCredentials, ErrorMessage = "Authorization code not found or expired." };
                }

                // On a mismatch the code is not removed, so it stays redeemable by the matching
                // client until it expires.
                if (authCode.ClientId != clientId || !string.Equals(authCode.RedirectUri, redirectUri, StringComparison.OrdinalIgnoreCase))
                {
                    _taskManager.WriteWarning($"Authorization code does not belong to this request. " +
                        $"Code was issued to client_id '{authCode.ClientId}' for redirect_uri '{authCode.RedirectUri}'; " +
                        $"the token request presented client_id '{clientId}' and redirect_uri '{redirectUri}'.");
                    return new JwtTokenResponse { Result = JwtAuthResultCode.InvalidCredentials, ErrorMessage = "Client mismatch." };
                }

                // Removal comes before the JWT-enabled check, so a code presented while JWT is
                // disabled is used up without producing tokens.
                _memoryCache.Remove(key);

                if (!_jwtTokenService.IsEnabled)
                {
                    _taskManager.WriteWarning("JWT authentication is not enabled");
                    return new JwtTokenResponse { Result = JwtAuthResultCode.JwtNotEnabled, ErrorMessage = "JWT authentication is not enabled." };
                }

                var user = _userController.GetUserInternally(authCode.UserId);

                // The access token carries an extra "clientId" claim naming the client that
                // redeemed the code.
                var clientIdClaim = new Claim("clientId", clientId);
                var accessToken = _jwtTokenService.GenerateAccessToken(user, new[] { clientIdClaim });
                var refreshToken = _jwtTokenService.GenerateRefreshToken();
                StoreJwtRefreshToken(user.UserId, refreshToken);

                _taskManager.Write("JWT token issued successfully");

                _dataProvider.SetUserLastLogin(user.Id);

                return new JwtTokenResponse
                {
                    Result = JwtAuthResultCode.Success,
                    AccessToken = accessToken,
                    RefreshToken = refreshToken,
                    AccessTokenExpires = DateTime.UtcNow.Add(AuthConsts.JwtAccessTokenExpiration),
                    RefreshTokenExpires = DateTime.UtcNow.Add(AuthConsts.JwtRefreshTokenExpiration),
                    UserId = user.UserId,
                    Username = user.UserName,
                    Email = user.Email,
                    Role = _securityContext.ResolveEffectiveRole(user),
                    IsPeer = user.IsPeer,
                    OwnerId = user.OwnerId,
                    PeerRoleId = user.PeerRoleId,
                    EffectiveUserId = user.IsPeer ? user.OwnerId : user.UserId
                };
            }
        }

        /// <summary>
        /// Rotates the refresh token through the browser refresh path with no IP, then replaces the
        /// returned access token with one that also carries the "clientId" claim. The access token
        /// produced inside RefreshJwtToken is discarded.
        /// </summary>
        public JwtTokenResponse RefreshAutomationJwtToken(string refreshToken, string clientId)
        {
            var response = RefreshJwtToken(refreshToken, null);
            var user = _userController.GetUserInternally(response.UserId);

            if (response.Result != JwtAuthResultCode.Success)
            {
                return response;
            }

            var clientIdClaim = new Claim("clientId", clientId);
            response.AccessToken = _jwtTokenService.GenerateAccessToken(user, new[] { clientIdClaim });

            return response;
        }

        #region Login
        public string GetRecaptchaPublicKey()
        {
            RecaptchaSettings recaptchaSettings = _systemController.GetRecaptchaSettings();
            // Null tells the caller that captcha is disabled, even if a public key is configured.
            return recaptchaSettings.Enable ? recaptchaSettings.PublicKey : null;
        }

        // Peer lifecycle helpers used by ExternalLogin.
        private bool HasExchangeAccountByPeerId(int userId)
        {
            using (EnterpriseServerContext ctx = _dbContextFactory.Create())
            {
                return ctx.ExchangeAccounts.Any(x => x.PeerId == userId);
            }
        }

        private bool HasUserById(int userId)
        {
            using (EnterpriseServerContext ctx = _dbContextFactory.Create())
            {
                return ctx.Users.Any(x => x.UserID == userId);
            }
        }

        /// <summary>
        /// Used to drop a stale link when an Exchange account points at a peer user id that no
        /// longer exists; a missing account is ignored.
        /// </summary>
        private void ClearPeerIdFromExchangeAccount(int accountId)
        {
            using (EnterpriseServerContext ctx = _dbContextFactory.Create())
            {
                ExchangeAccountsEntity account = ctx.ExchangeAccounts.FirstOrDefault(x => x.AccountID == accountId);
                if (account == null)
                {
                    return;
                }

                account.PeerId = null;
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// Resolves an external identity to a user for the User destination. The order is an
        /// existing external-login binding, then a peer already linked to the organization account
        /// with that UPN, then users matched by email. Several email matches end in peer selection,
        /// one is bound automatically, and none gives AccountNotFound.
        /// </summary>
        public ExternalAuthResult ExternalLogin(ExternalLoginDest dest, ExternalLoginType type, KeyValue[] args)
        {
            IExternalLoginController externalLoginController = GetExternalLoginController(type);
            var result = new ExternalAuthResult
            {
                LogoutUrl = externalLoginController.LogoutUrl,
                LoginType = type
            };

            try
            {
                result.Identity = externalLoginController.GetExternalLoginData(dest, args);

                if (dest == ExternalLoginDest.User)
                {
                    using (EnterpriseServerContext ctx = _dbContextFactory.Create())
                    {
                        var userId = ctx.UsersExternalLogins
                            .Where(o => o.Type == (int)type && o.Identity == result.Identity)
                            .Select(o => o.UserId).FirstOrDefault();

                        // FirstOrDefault on the int projection gives 0 when the identity has no
                        // stored binding.
                        if (userId == 0)
                        {
                            userId = BindExternalAccountToOrgUserPeer(result.Identity, type);
                        }

                        if (userId == 0)
                        {
                            // The external identity is used as an email address here; only users
                            // without an external binding are counted.
                            int count = _dataProvider.GetUserCountByEmailWithoutExternalBinding(result.Identity);

                            if (count > 1)
                            {
                                // Multiple users with this email, let the user select a user
                                result.Peers = GetPeersByEmailWithoutExternalLogins(result.Identity)
                                    .Select(x => new ExternalAuthResultPeer
                                    {
                                        Email = x.Email,
                                        FirstName = x.FirstName,
                                        LastName = x.LastName,
                                        UserId = x.UserId,
                                        UserName = x.UserName,
                                        Token = IssueUserExternalToken(x.UserId)
                                    })
                                    .ToList();

                                result.Result = ExternalAuthResultCode.PeerSelectionRequired;
                                return result;
                            }
                            else if (count == 1)
                            {
                                userId = BindExternalAccountToPeer(result.Identity, type);
                            }
                        }

                        // A zero id skips the name lookup; both zero and an unknown id end as
                        // AccountNotFound.
                        string userName = userId == 0 ? null : _userController.GetUsernameById(userId);

                        if (string.IsNullOrEmpty(userName))
                        {
                            result.Result = ExternalAuthResultCode.AccountNotFound;
                            return result;
                        }

                        UserInfoInternal user = _userController.GetUserInternally(userId);
                        // A null user also fails this check because the null-conditional makes the
                        // comparison unequal.
                        if (user?.LoginStatus != UserLoginStatus.Enabled)
                        {
                            _taskManager.WriteWarning("Account is locked");
                            result.Result = ExternalAuthResultCode.AccountNotFound; // anti-enumeration: don't reveal "locked" vs "not found"
                            return result;
                        }
                        if (user?.Status != UserStatus.Active)
                        {
                            _taskManager.WriteWarning($"User status is not Active: {user?.Status}");
                            result.Result = ExternalAuthResultCode.AccountNotFound; // anti-enumeration: don't reveal "not active" vs "not found"
                            return result;
                        }

                        result.Result = ExternalAuthResultCode.Success;
                        result.UserName = userName;
                        // The external token replaces a password for the follow-up Login call with
                        // IsExternal set, where IsPasswordValid verifies it.
                        result.ExternalToken = IssueUserExternalToken(userId);
                        return result;
                    }
                }
                else
                {
                    // Thrown inside the try, but only the redirection exception is caught, so this
                    // reaches the caller.
                    throw new NotImplementedException("Please use IWebDavAuthController");
                }
            }
            catch (ExternalLoginNeedRedirectionException ex)
            {
                result.Result = ExternalAuthResultCode.RedirectionRequired;
                result.RedirectUrl = ex.Url;
                return result;
            }
        }

        public string SaveExternalLoginIdentitySession(ExternalLoginDest dest, ExternalLoginType type, KeyValue[] args)
        {
            // 48 random bytes encode to a 64-character Base64 id.
            byte[] bytes = RandomNumberGenerator.GetBytes(48);
            string sessionId = Convert.ToBase64String(bytes);

            IExternalLoginController externalLoginController = GetExternalLoginController(type);
            string identity = externalLoginController.GetExternalLoginData(dest, args);

            // The identity is kept for a fixed 10 minutes from now, however often it is read.
            _memoryCache.Set(
              BuildExternalAuthSessionCacheKey(sessionId),
              identity,
              new MemoryCacheEntryOptions
              {
                  AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(10)
              });

            return sessionId;
        }

        /// <summary>
        /// Returns null for unknown or expired ids. Reading does not remove the entry, so the same
        /// id can be read again until it expires.
        /// </summary>
        public string GetExternalLoginIdentitySession(string sessionId)
        {
            var cacheKey = BuildExternalAuthSessionCacheKey(sessionId);
            if (_memoryCache.TryGetValue(cacheKey, out string identity))
            {
                return identity;
            }
            return null;
        }

        private string BuildExternalAuthSessionCacheKey(string sessionId) => "ExternalAuthSessionCache_" + sessionId;

        /// <summary>
        /// Links a peer user to the Exchange account whose user principal name equals the identity,
        /// but only when no Exchange account already names that peer. Non-peers and a zero id are
        /// ignored.
        /// </summary>
        private void UpdateExchangeAccountPeerId(int userId, string identity)
        {
            if (userId == 0) return;

            using (EnterpriseServerContext ctx = _dbContextFactory.Create())
            {
                UsersEntity user = ctx.Users.FirstOrDefault(x => x.UserID == userId);
                if (user == null || !user.IsPeer) return;

                if (!HasExchangeAccountByPeerId(userId))
                {
                    int? accountId = _dataProvider.GetAccountIdByUserPrincipalName(identity);
                    if (accountId != null)
                    {
                        ctx.ExchangeAccounts.First(x => x.AccountID == accountId).PeerId = userId;
                        ctx.SaveChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Try to bind external account, to peer from organization user
        /// </summary>
        /// <param name="identity"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private int BindExternalAccountToOrgUserPeer(string identity, ExternalLoginType type)
        {
            int? orgUserAccountId = _dataProvider.GetAccountIdByUserPrincipalName(identity);
            if (orgUserAccountId != null)
            {
                int? linkedPeerId = _dataProvider.GetLinkedPeerIdByOrgUserAccountId(orgUserAccountId.Value);
                if (linkedPeerId != null)
                {
                    if (HasUserById(linkedPeerId.Value))
                    {
                        UserInfoInternal user = _userController.GetUserInternally(linkedPeerId.Value);
                        if (user?.Status != UserStatus.Active || user?.LoginStatus != UserLoginStatus.Enabled)
                        {
                            _taskManager.WriteWarning($"Peer user {linkedPeerId.Value} is not active or enabled");
                            return 0;
                        }

                        // The external login is persisted, so the next ExternalLogin finds this
                        // user through UsersExternalLogins directly.
                        _dataProvider.AssociateUserExternalLogin(type, linkedPeerId.Value, identity);
                        return linkedPeerId.Value;
                    }
                    else
                    {
                        ClearPeerIdFromExchangeAccount(orgUserAccountId.Value);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Takes the first user with a matching email and no external login. If that user is not a
        /// peer, nothing is bound and 0 is returned, even if other matches exist.
        /// </summary>
        private int BindExternalAccountToPeer(string identity, ExternalLoginType type)
        {
            //first trying to get peer
            UserInfoInternal user = GetPeersByEmailWithoutExternalLogins(identity).FirstOrDefault();
            if (user == null || !user.IsPeer)
            {
                // No user is associated with this email
                return 0;
            }

            _dataProvider.AssociateUserExternalLogin(type, user.UserId, identity);

            UpdateExchangeAccountPeerId(user.UserId, identity);

            return user.UserId;
        }
        /// <summary>
        /// For external logins the "password" is the external token issued by ExternalLogin,
        /// verified against a freshly loaded user row. Otherwise the normal password hash is
        /// checked. A null user returns false after its own warning.
        /// </summary>
        private bool IsPasswordValid(UserInfoInternal user, string password, bool isExternal)
        {
            if (user == null)
            {
                _taskManager.WriteWarning("Account not found");
                return false;
            }

            using (var db = _dbContextFactory.Create())
            {
                if ((isExternal && !CryptoUtils.VerifyExternalToken(password, db.Users.Find(user.Id), _memoryCache))
                    || (!isExternal && !CryptoUtils.VerifyPassword(password, user, _memoryCache)))
                {
                    _taskManager.WriteWarning("Invalid password");
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// True when the lookup returns at least one table containing at least one row.
        /// </summary>
        private bool IsOrgPeerUser(int peerId)
        {
            // attempt to find linked org user by peer id
            var setOrgUsers = _dataProvider.GetLinkedOrgUserByPeerId(peerId);
            return setOrgUsers.Tables.Count > 0 && setOrgUsers.Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// A password is expired only under an enforced policy with a positive maximum age, a known
        /// change date and no "never expires" setting. Example: maximum age 90, changed 100 days
        /// ago gives true. An external login by an organization-linked peer gives false, since that
        /// expiry is left to the organization.
        /// </summary>
        private bool IsPasswordExpired(UserInfo user, UserPasswordPolicyExtended policy, bool IsExternal)
        {
            if (!user.HasEnforcedPolicy) return false;

            bool passwordNeverExpire = false;
            int maxAge = policy.PasswodMaxAge ?? -1;

            // get user settings for "never expires" from es settings
            UserSettings settings = _userController.GetUserSettings(user.UserId, UserSettings.PASSWORD_NEVER_EXPIRES);

            // A missing settings record or array leaves passwordNeverExpire false.
            if (settings?.SettingsArray != null)
            {
                passwordNeverExpire = settings.GetBool(UserSettings.PASSWORD_NEVER_EXPIRES);
            }

            if (maxAge > 0)
            {
                if (user.PasswordChanged != null)
                {
                    if (user.PasswordChanged.Value.AddDays(maxAge) < DateTime.Now && !passwordNeverExpire)
                    {

                        if (IsExternal && IsOrgPeerUser(user.UserId))
                        {
                            // If it's an external user it's org peer
                            // we get the expired date from the org user
                            return false; // expire status is evaluated by organization
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A stored MFA-passed flag is consumed on first use, so it satisfies the second factor
        /// once. Without it, the result is whether external-login MFA is enabled for the user.
        /// </summary>
        private bool IsMfaPassed(int userId)
        {
            if (_userController.IsMfaPassed(userId))
            {
                ClearUserMfaPassed(userId);
                return true;
            }
            return _userController.IsExternalLoginMfaEnabled(userId);
        }

        /// <summary>
        /// Password or external-token login for the portal. The order is: captcha, forced external
        /// login, lockout recalculation, first-use admin check, credentials, lock and status,
        /// password expiry, second factor, deferred password change, external binding, then auth
        /// token issue. Each refusal after the captcha adds a failed captcha attempt, whose result
        /// tells the client whether captcha is now required.
        /// </summary>
        public AuthResult Login(AuthLogin data)
        {
            // Attempts are tracked per login name and IP. An invalid captcha returns before any
            // user lookup, so it reveals nothing about the account.
            var captchaManager = new RecaptchaManager(data.Login, data.Ip, _memoryCache, _systemController);
            if (!captchaManager.ValidateRecaptcha(data.Recaptcha))
            {
                _taskManager.WriteWarning($"{InvalidRecaptchaWarning}: {captchaManager.RejectionReason}");
                return new AuthResult
                {
                    Result = AuthResultCode.InvalidRecaptcha,
                    IsRecaptchaRequired = true
                };
            }

            // Anti-enumeration: forced-external-login and mandatory-password-change returns further below confirm that an
            // account exists with valid credentials, so — like a wrong password — they're counted as failed attempts.
            UserPasswordPolicyExtended passwordPolicy = null;
            UserInfoInternal user = _userController.GetUserByUsernameInternally(data.Login);

            // Lazy, so AnyExternalLoginIdentity is queried only when a later check actually needs
            // it; both uses run only with a non-null user.
            Lazy<bool> isExternalLoginEnabled = new Lazy<bool>(() =>
            {
                bool isExternalLogin = _userController.AnyExternalLoginIdentity(user.UserId);

                return isExternalLogin;
            });

            if (user != null)
            {
                // Applies only when the user already has an external identity bound. A user who
                // must log in externally but has none passes this check and is later sent
                // ExternalLoginSetupRequired with a valid auth token.
                if (!data.IsExternal && user.RequireExternalLogin && isExternalLoginEnabled.Value)
                {
                    _taskManager.WriteWarning("Access denied: Require external login is enabled.");
                    return new AuthResult
                    {
                        Result = AuthResultCode.ExternalLoginRequired,
                        IsRecaptchaRequired = captchaManager.AddFailedAttempt()
                    };
                }

                // The policy is parsed for every existing user, enforced or not, because the
                // expiry and new-password checks below read it.
                passwordPolicy = UserPasswordPolicyHelper.ParseUserPasswordPolicy(_userController.GetUserSettings(user.UserId, UserSettings.TalleRex_POLICY)["PasswordPolicy"] ?? "");

                // Recalc account lockout
                if (user.HasEnforcedPolicy)
                {
                    _dataProvider.RecalcUserLockout(user.UserId,
                        passwordPolicy.AccountLockoutDuration ?? -1,
                        passwordPolicy.AccountLockoutThreshold ?? -1,
                        passwordPolicy.AccountLockoutResetCounterAfter ?? -1);

                    // Reload user after recalc
                    user = _userController.GetUserByUsernameInternally(data.Login);
                }

                // The account with id 1 and no password gets EmptyPwdFirstUse before any password
                // check.
                if (string.IsNullOrEmpty(user.Password) && user.Id == 1) //Check if now is the first enterprise admin use
                {
                    return new AuthResult
                    {
                        Result = AuthResultCode.EmptyPwdFirstUse,
                    };
                }
            }

            // Check that password is valid
            if (!IsPasswordValid(user, data.Password, data.IsExternal))
            {
                if (user != null && user.HasEnforcedPolicy && passwordPolicy.AccountLockoutThreshold != null && passwordPolicy.AccountLockoutThreshold >= 0)
                {
                    _dataProvider.UpdateUserFailedLoginAttempt(user.UserId, passwordPolicy.AccountLockoutThreshold ?? -1, false);
                }
                _taskManager.WriteWarning("Password is not valid");
                return new AuthResult
                {
                    Result = AuthResultCode.InvalidPassword,
                    IsRecaptchaRequired = captchaManager.AddFailedAttempt()
                };
            }

            // Check account status
            if (user?.LoginStatus != UserLoginStatus.Enabled)
            {
                _taskManager.WriteWarning("Account is locked");
                return new AuthResult
                {
                    Result = AuthResultCode.AccountLocked,
                    IsRecaptchaRequired = captchaManager.AddFailedAttempt()
                };
            }
            if (user?.Status != UserStatus.Active)
            {
                _taskManager.WriteWarning($"User status is not Active: {user?.Status}");
                return new AuthResult
                {
                    Result = AuthResultCode.AccountLocked,
                    IsRecaptchaRequired = captchaManager.AddFailedAttempt()
                };
            }

            bool passwordExpired = IsPasswordExpired(user, passwordPolicy, data.IsExternal);
            // An expired password needs NewPassword in the same request, and it is validated
            // against the policy here. The actual change waits until the second factor has passed.
            if (passwordExpired)
            {
                if (string.IsNullOrEmpty(data.NewPassword))
                {
                    return new AuthResult
                    {
                        Result = AuthResultCode.PasswordChangeRequired,
                        IsRecaptchaRequired = captchaManager.AddFailedAttempt()
                    };
                }

                if (!_userController.ValidatePasswordPolicy(passwordPolicy.GetPolicy(), data.NewPassword))
                {
                    return new AuthResult
                    {
                        Result = AuthResultCode.NewPasswordPolicyError,
                        IsRecaptchaRequired = captchaManager.AddFailedAttempt()
                    };
                }
            }

            // Check 2FA policy (external login MFA)
            if (user.GetTwoFactorProviderTyped() != TwoFactorProvider.None)
            {
                // The second factor is skipped only for an external login whose password has not
                // expired and for which IsMfaPassed holds. Password logins and expired-password
                // changes always require it when a provider is configured.
                var need2fa = passwordExpired || !data.IsExternal || !IsMfaPassed(user.UserId);
                if (need2fa)
                {
                    // The client may ask for a different provider; TwoFactorProvider.None in the
                    // request means the user's configured one.
                    TwoFactorProvider twoFactorTypeProvider = data.TwoFactorProvider == TwoFactorProvider.None ? user.GetTwoFactorProviderTyped() : data.TwoFactorProvider;
                    if (string.IsNullOrEmpty(data.TwoFactorCode))
                    {
                        // Sending a code resets captcha attempts, since the credentials were
                        // correct.
                        captchaManager.ResetAttempts();
                        return SendTwoFactorCode(user, twoFactorTypeProvider);
                    }

                    if (!VerifyTwoFactorCode(data, user, twoFactorTypeProvider))
                    {
                        _taskManager.WriteWarning("Invalid two factor code");
                        CountFailedTwoFactor(user, passwordPolicy);
                        return new AuthResult
                        {
                            Result = AuthResultCode.InvalidTwoFactor,
                            IsRecaptchaRequired = captchaManager.AddFailedAttempt()
                        };
                    }

                    _userController.ChangeUserTwoFactorToken(user.Id, null);
                    captchaManager.ResetAttempts();
                }
            }

            if (passwordExpired)
            {
                // Change password
                int changeResult = _userController.ChangeUserPassword(user.UserId, data.NewPassword, 1, sendEmail: true);
                // -141 maps to the history error, zero or above to PasswordChangedFailure, and
                // other negatives to PasswordChangeFailure. Every branch returns without an auth
                // token, so the client has to log in again with the new password.
                switch (changeResult)
                {
                    case -141:
                        return new AuthResult
                        {
                            Result = AuthResultCode.NewPasswordPolicyHistoryError,
                        };
                    case >= 0:
                        return new AuthResult
                        {
                            Result = AuthResultCode.PasswordChangedFailure,
                        };
                    default:
                        return new AuthResult
                        {
                            Result = AuthResultCode.PasswordChangeFailure,
                        };
                }
            }

            _taskManager.Write("Success");
            captchaManager.ResetAttempts();

            //single user external login
            using EnterpriseServerContext ctx = _dbContextFactory.Create();
            // On an external user's first external login, external tokens of peers sharing the
            // email are cleared (those issued for peer selection). A persistent binding is created
            // and the Exchange account is linked. Otherwise only this user's external token is
            // cleared, so it cannot be replayed.
            if (data.IsExternal && !ctx.UsersExternalLogins.Any(x => x.UserId == user.UserId))
            {
                // unset current external tokens from all peers with that email
                foreach (UserInfoInternal p in GetPeersByEmailWithoutExternalLogins(user.Email))
                {
                    ClearUserExternalToken(p.Id);
                }

                //create persistent link for logged peer
                _userController.AssociateExternalLoginForced(data.ExternalLoginType, user.UserId, user.Email);
                UpdateExchangeAccountPeerId(user.UserId, user.Email);
            }
            else
            {
                ClearUserExternalToken(user.Id);
            }

            _dataProvider.SetUserLastLogin(user.Id);

            // The success email is sent on a background job, so a notification failure does not
            // affect the login result.
            _backgroundController.Start((IUserController controller) =>
            {
                controller.SendLoginSuccessEmailNotification(data.Login, data.Ip);
            });
            var thumbnail = user.ThumbnailFileId > 0 ? _ecommerceController.GetFile(user.ThumbnailFileId.GetValueOrDefault()) : null;
            // Uses the same inputs as the earlier forced-external check but with the opposite
            // sign: external login is required and no identity is bound yet.
            var isExternalLoginRequired = !data.IsExternal && user.RequireExternalLogin && !isExternalLoginEnabled.Value;
            (var effectivePeerRoleId, var permissions) = GetLoginPermissions(user);
            var authResult = new AuthResult
            {
                Result = isExternalLoginRequired ? AuthResultCode.ExternalLoginSetupRequired : AuthResultCode.Success,
                AuthToken = IssueUserAuthToken(user.UserId),
                UserName = user.UserName,
                CountryState = $"{user.Country} {user.State}".Trim(),
                Email = user.Email,
                ImageSrc = thumbnail == null ? null : $"data:image/{Path.GetExtension(thumbnail.Name)};base64, {thumbnail.Base64}",
                Role = _securityContext.ResolveEffectiveRole(user),
                Permissions = permissions,
                UserId = user.UserId,
                IsPeer = user.IsPeer,
                PeerRoleId = user.PeerRoleId,
                EffectivePeerRoleId = effectivePeerRoleId,
                AccountType = (int)_securityContext.ResolveAccountType(user),
                OwnerId = user.OwnerId,
                EffectiveUserId = user.IsPeer ? user.OwnerId : user.UserId
            };

            return authResult;
        }

        /// <summary>
        /// Determines the effective Peer Role for a logged-in user and loads the UI modules granted by that role.
        /// </summary>
        private (int effectivePeerRoleId, List<PeerRoleModule> permissions) GetLoginPermissions(UserInfo user)
        {
            // Users without a Peer Role get no UI module records from this role-based model.
            int effectivePeerRoleId = _securityContext.GetEffectivePeerRoleId(user);
            var permissions = effectivePeerRoleId > 0
                ? _userController.GetPeerRoleModules(effectivePeerRoleId)
                : new List<PeerRoleModule>();

            return (effectivePeerRoleId, permissions);
        }
        /// <summary>
        /// Creates a six-digit code, or takes the current authenticator OTP instead, and stores it
        /// as the user's two-factor token. The code is delivered only for Email and Sms. An
        /// authenticator user without a secret gets NoAuthenticatorOtpId and nothing is stored.
        /// </summary>
        private AuthResult SendTwoFactorCode(UserInfoInternal user, TwoFactorProvider twoFactorTypeProvider)
        {
            string code = SecureRandom.GetSixDigitCode();
            if (twoFactorTypeProvider == TwoFactorProvider.Authenticator)
            {
                if (!user.HasAuthenticatorOtpSecret)
                {
                    return new AuthResult {Result = AuthResultCode.NoAuthenticatorOtpId};
                }

                code = _authOtpService.GetAuthOtp(user.UserId).Code;
            }

            _userController.ChangeUserTwoFactorToken(user.Id, code);
            switch (twoFactorTypeProvider)
            {
                case TwoFactorProvider.Email:
                    _userController.SendPeerTwoFactorEmail(user.Id, user, code);
                    break;
                case TwoFactorProvider.Sms:
                    _userController.SendPeerTwoFactorCodeSms(user.Id, user, code);
                    break;
            }

            _taskManager.Write("Two factor code required");
            return new AuthResult
            {
                Result = AuthResultCode.TwoFactorRequired,
                TwoFactorProviders = _userController.GetTwoFactorProviders(user.Id)
            };
        }

        /// <summary>
        /// Authenticator codes are checked by the OTP service with the caller's IP. Email and SMS
        /// codes are compared with the stored token under an AttemptGuard in the "2fa" scope.
        /// </summary>
        private bool VerifyTwoFactorCode(AuthLogin data, UserInfoInternal user, TwoFactorProvider twoFactorTypeProvider)
        {
            if (twoFactorTypeProvider == TwoFactorProvider.Authenticator)
            {
                return _authOtpService.ConfirmAuthOtp(user.UserId, data.TwoFactorCode, data.Ip);
            }

            // Email/SMS codes get attempt-and-lockout protection keyed on the account rather than the IP.
            // A correct code clears the account's failure record.
            var attemptGuard = new AttemptGuard(_memoryCache, "2fa");
            string accountKey = $"user:{user.UserId}";
            // TryBeginAttempt is called before the comparison, so every try counts. A wrong code
            // leaves the count raised, and only a correct code resets it.
            if (!attemptGuard.TryBeginAttempt(accountKey, out _))
            {
                _taskManager.WriteWarning("Too many wrong codes: the second factor of this account is locked for a while");
                return false;
            }

            if (CryptoUtils.VerifyCode(data.TwoFactorCode, user.TwoFactorToken))
            {
                attemptGuard.Reset(accountKey);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the auth token and external token of the current security-context user. JWT
        /// refresh tokens are untouched; RevokeJwtRefreshToken covers those. Any exception,
        /// including a missing user row, is logged in its own task and not rethrown.
        /// </summary>
        public void Logout()
        {
            try
            {
                int userId = _securityContext.User.UserId;
                using (var ctx = _dbContextFactory.Create())
                {
                    var user = ctx.Users.Find(userId);
                    user.AuthToken = null;
                    user.AuthTokenSalt = null;
                    user.AuthTokenExpirationDate = null;
                    user.ExternalToken = null;
                    user.ExternalTokenSalt = null;
                    user.ExternalTokenExpirationDate = null;
                    ctx.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("AUTH", "Logout"))
                {
                    _taskManager.WriteError(ex);
                }
            }
        }

        public bool IsCaptchaRequired(string username, string ip)
        {
            // Reads the same per-login-name and IP attempt state that Login and the restore
            // methods update.
            return new RecaptchaManager(username, ip, _memoryCache, _systemController).IsRequired();
        }
        #endregion

        #region Password Restore
        // In this method the validity of the username is not confirmed to prevent creating a user list
        public AuthResultBase<UserPasswordRestoreTypeAddress[]> GetPasswordRestoreTypes(string username, string recaptcha, string ip)
        {
            using (_taskManager.StartTask("Auth", "GetPasswordRestoreTypes", username))
            {
                var captchaManager = new RecaptchaManager(username, ip, _memoryCache, _systemController);
                if (!captchaManager.ValidateRecaptcha(recaptcha))
                {
                    _taskManager.WriteWarning($"{InvalidRecaptchaWarning}: {captchaManager.RejectionReason}");
                    return new AuthResultBase<UserPasswordRestoreTypeAddress[]>() { IsRecaptchaRequired = true };
                }

                // An unknown user yields an empty or null list and a failed attempt, not an error.
                // Attempts are reset only when a captcha was actually submitted.
                var restoreTypes = _userController.GetRestoreTypes(username, ip);
                if (restoreTypes == null || restoreTypes.Count == 0)
                {
                    captchaManager.AddFailedAttempt();
                }
                else if (!string.IsNullOrEmpty(recaptcha))
                {
                    captchaManager.ResetAttempts();
                }

                return new AuthResultBase<UserPasswordRestoreTypeAddress[]>() { Result = restoreTypes?.ToArray(), IsRecaptchaRequired = captchaManager.IsRequired() };
            }
        }

        public AuthResultBase<bool> SendPasswordRestoreCode(string username, UserPasswordRestoreType type, string recaptcha, string ip)
        {
            using (_taskManager.StartTask("Auth", "SendPasswordRestoreCode", username))
            {
                var captchaManager = new RecaptchaManager(username, ip, _memoryCache, _systemController);
                if (!captchaManager.ValidateRecaptcha(recaptcha))
                {
                    _taskManager.WriteWarning($"Invalid recaptcha: " + captchaManager.RejectionReason);
                    return new AuthResultBase<bool>() { IsRecaptchaRequired = true };
                }

                // A reminder result of 0 counts as success; any other value adds a failed captcha
                // attempt.
                var success = _userController.SendPasswordReminder(username, ip, type) == 0;
                return new AuthResultBase<bool>
                {
                    IsRecaptchaRequired = RecaptchaResetOrAddFailedAttempt(success, recaptcha, captchaManager),
                    Result = success
                };
            }
        }

        public AuthResultBase<ReissueRestoreCodeResult> ReissuePasswordRestoreCode(string username, string code, string recaptcha, string ip)
        {
            using (_taskManager.StartTask("Auth", "ReissuePasswordRestoreCode", username))
            {
                var captchaManager = new RecaptchaManager(username, ip, _memoryCache, _systemController);
                if (!captchaManager.ValidateRecaptcha(recaptcha))
                {
                    _taskManager.WriteWarning($"Invalid recaptcha: " + captchaManager.RejectionReason);
                    return new AuthResultBase<ReissueRestoreCodeResult>() { IsRecaptchaRequired = true };
                }

                // The outcome's IsValid flag decides between resetting and counting a failed
                // attempt.
                var result = _userController.ReissuePasswordRestoreCode(username, code, ip);
                return new AuthResultBase<ReissueRestoreCodeResult>
                {
                    IsRecaptchaRequired = RecaptchaResetOrAddFailedAttempt(result.IsValid, recaptcha, captchaManager),
                    Result = result
                };
            }
        }

        public AuthResultBase<RestorePasswordResultCode> RestorePassword(string username, string code, string password, string recaptcha, string ip)
        {
            using (_taskManager.StartTask("Auth", "RestorePassword", username))
            {
                var captchaManager = new RecaptchaManager(username, ip, _memoryCache, _systemController);
                if (!captchaManager.ValidateRecaptcha(recaptcha))
                {
                    _taskManager.WriteWarning($"Invalid recaptcha: " + captchaManager.RejectionReason);
                    return new AuthResultBase<RestorePasswordResultCode>() { IsRecaptchaRequired = true, Result = RestorePasswordResultCode.InvalidRecaptcha };
                }

                // Result mapping: 0 is Success, -141 the history error, -151 no usable policy, and
                // any other value the general policy error. Only Success resets captcha attempts.
                var recoveryResult = _userController.RestorePasswordChange(username, code, password, ip);
                RestorePasswordResultCode resultCode = recoveryResult switch
                {
                    -141 => RestorePasswordResultCode.NewPasswordPolicyHistoryError,
                    -151 => RestorePasswordResultCode.NoPasswordPolicyToUse,
                    0 => RestorePasswordResultCode.Success,
                    _ => RestorePasswordResultCode.NewPasswordPolicyError,
                };

                return new AuthResultBase<RestorePasswordResultCode>
                {
                    IsRecaptchaRequired = RecaptchaResetOrAddFailedAttempt(resultCode == RestorePasswordResultCode.Success, recaptcha, captchaManager),
                    Result = resultCode
                };
            }
        }

        public AuthResultBase<UserPasswordPolicy> GetPasswordPolicy(string username, string code, string recaptcha, string ip)
        {
            using (_taskManager.StartTask("Auth", "GetPasswordPolicy", username))
            {
                var captchaManager = new RecaptchaManager(username, ip, _memoryCache, _systemController);
                if (!captchaManager.ValidateRecaptcha(recaptcha))
                {
                    _taskManager.WriteWarning($"Invalid recaptcha: " + captchaManager.RejectionReason);
                    return new AuthResultBase<UserPasswordPolicy>() { IsRecaptchaRequired = true, Result = new UserPasswordPolicy() };
                }

                // A wrong restore code returns an empty policy and a failed attempt. The real
                // policy is returned only for a matching user and code.
                if (!_userController.CheckUserRestoreCode(username, code))
                {
                    return new AuthResultBase<UserPasswordPolicy>() { IsRecaptchaRequired = captchaManager.AddFailedAttempt(), Result = new UserPasswordPolicy() };
                }

                captchaManager.ResetAttempts();
                return new AuthResultBase<UserPasswordPolicy>() { IsRecaptchaRequired = false, Result = _userController.GetPasswordPolicyByCode(username, code, ip) };
            }
        }

        /// <summary>
        /// Rate-limits audit log writes per minute (<see cref="ClientAuditLogWritesPerMinute"/> for client sources).
        /// The first write over the cap is reported on a "WriteAuditLogRateLimited" task.
        /// </summary>
        /// <returns>Whether this write should be dropped</returns>
        private bool AuditLogRateExceeded(AuditLogSource source)
        {
            // Desktop and Browser are client sources; all others share the server cap
            bool clientSource = source == AuditLogSource.Desktop || source == AuditLogSource.Browser;
            int perMinuteCap = clientSource ? ClientAuditLogWritesPerMinute : ServerAuditLogWritesPerMinute;
            string cacheKey = $"AuthWriteAuditLog:{(clientSource ? "client" : "server")}:{DateTime.UtcNow:yyyyMMddHHmm}";

            lock (_auditLogRateLock)
            {
                _memoryCache.TryGetValue(cacheKey, out int writesInMinute);
                if (writesInMinute > perMinuteCap)
                {
                    return true;
                }

                // The entry lives 2 minutes, longer than its minute, and is never reused because
                // the next minute has a different key.
                _memoryCache.Set(cacheKey, writesInMinute + 1, TimeSpan.FromMinutes(2));

                if (writesInMinute == perMinuteCap)
                {
                    using (_taskManager.StartTask("Auth", "WriteAuditLogRateLimited"))
                    {
                        _taskManager.WriteWarning($"More than {perMinuteCap} {(clientSource ? "client" : "server")} audit log writes in a minute: the rest of this minute's are dropped");
                    }
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Undefined enum values, rate-limited writes and task names that are empty after
        /// sanitising are all dropped without error. The item name may end up null or empty and is
        /// still logged.
        /// </summary>
        public void WriteAuditLog(AuditLogSeverity severity, AuditLogSource source, string taskName, string itemName, string message)
        {
            if (!Enum.IsDefined(typeof(AuditLogSource), source) || !Enum.IsDefined(typeof(AuditLogSeverity), severity))
            {
                return;
            }

            if (AuditLogRateExceeded(source))
            {
                return;
            }

            taskName = SanitizeAuditLogText(taskName, AuditLogTaskNameMaxLength, false);
            if (string.IsNullOrEmpty(taskName))
            {
                return;
            }

            itemName = SanitizeAuditLogText(itemName, AuditLogItemNameMaxLength, false);
            message = SanitizeAuditLogText(message, AuditLogMessageMaxLength, true);

            // The source name becomes the task's source, and the severity chooses the write
            // method.
            using (_taskManager.StartTask(source.ToString(), taskName, itemName))
            {
                _taskManager.WriteParameter("Origin", "Reported by a portal through the anonymous esAuth.WriteAuditLog");
                switch (severity)
                {
                    case AuditLogSeverity.Information:
                        _taskManager.Write(message);
                        break;
                    case AuditLogSeverity.Warning:
                        _taskManager.WriteWarning(message);
                        break;
                    case AuditLogSeverity.Error:
                        _taskManager.WriteError(message);
                        break;
                }
            }
        }

        /// <summary>
        /// Removes control characters (CR/LF/tab kept only when asked) and caps the length.
        /// </summary>
        private static string SanitizeAuditLogText(string text, int maxLength, bool keepLineBreaks)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            var builder = new StringBuilder(Math.Min(text.Length, maxLength));
            foreach (char c in text)
            {
                if (builder.Length >= maxLength)
                {
                    break;
                }
                if (char.IsControl(c) && !(keepLineBreaks && (c == '\r' || c == '\n' || c == '\t')))
                {
                    continue;
                }
                builder.Append(c);
            }
            return builder.ToString().Trim();
        }
        #endregion

        #region Invite user

        public AuthResultBase<InviteUserPasswordPolicyResult> GetInviteUserPasswordPolicyByLinkCode(string linkCode, string recaptcha, string ip)
        {
            // Captcha attempts are keyed by the shared invite id plus the IP, so failures on
            // different invite codes from one IP add up together.
            var captchaManager = new RecaptchaManager(InviteCodeCaptchaId, ip, _memoryCache, _systemController);
            using (_taskManager.StartTask("AUTH", "GetInviteUserPasswordPolicy"))
            {
                try
                {
                    if (!captchaManager.ValidateRecaptcha(recaptcha))
                    {
                        _taskManager.WriteWarning($"Invalid recaptcha: " + captchaManager.RejectionReason);
                        return new AuthResultBase<InviteUserPasswordPolicyResult> { IsRecaptchaRequired = true };
                    }

                    UserAuth userAuth = _userController.AuthenticateUserWithLinkCode(ip, linkCode);

                    var authCode = userAuth.AuthResult;
                    // The authentication result code decides whether the link is usable; see
                    // IsAcceptableAuthResultUserWithInviteCode for the mapping to errorCode.
                    var isAcceptableAuthResultUserWithInviteCode = IsAcceptableAuthResultUserWithInviteCode(authCode, out var errorCode);
                    if (!isAcceptableAuthResultUserWithInviteCode)
                    {
                        _taskManager.WriteError($"Unacceptable Invite Code, auth code result: {authCode}, username: {userAuth.Username}");
                        return new AuthResultBase<InviteUserPasswordPolicyResult>
                        {
                            IsRecaptchaRequired = captchaManager.AddFailedAttempt(),
                            Result = new InviteUserPasswordPolicyResult
                            {
                                ErrorCode = errorCode,
                            }
                        };
                    }

                    UserInfoInternal user = _userController.GetUserByUsernameInternally(userAuth.Username);

                    UserPasswordPolicy policy = _userController.GetPasswordPolicy(user.UserId);

                    // As in the other flows, attempts are reset only when a captcha was submitted.
                    if (!string.IsNullOrEmpty(recaptcha))
                    {
                        captchaManager.ResetAttempts();
                    }

                    return new AuthResultBase<InviteUserPasswordPolicyResult>
                    {
                        IsRecaptchaRequired = false,
                        Result = new InviteUserPasswordPolicyResult
                        {
                            UserName = userAuth.Username,
                            IsPeer = user.IsPeer,
                            Policy = policy
                        }
                    };
                }
                catch (Exception ex)
                {
                    // Any exception returns error code -120 with a null policy and counts a failed
                    // attempt.
                    _taskManager.WriteError(ex);
                    return new AuthResultBase<InviteUserPasswordPolicyResult>
                    {
                        IsRecaptchaRequired = captchaManager.AddFailedAttempt(),
                        Result = new InviteUserPasswordPolicyResult
                        {
                            ErrorCode = -120,
                            Policy = null
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Sets a new password from an invite or reset link after the same captcha and link checks
        /// as the policy lookup. Peers and ordinary users go through different change methods, and
        /// a result of 0 is success. Exceptions return -120 with a failed attempt.
        /// </summary>
        public AuthResultBase<int> ChangePasswordByLinkCode(string linkCode, string password, string recaptcha, string ip)
        {
            var captchaManager = new RecaptchaManager(InviteCodeCaptchaId, ip, _memoryCache, _systemController);
            using (_taskManager.StartTask("AUTH", "ChangePasswordByLinkCode"))
            {
                try
                {
                    if (!captchaManager.ValidateRecaptcha(recaptcha))
                    {
                        _taskManager.WriteWarning($"Invalid recaptcha: " + captchaManager.RejectionReason);
                        return new AuthResultBase<int> { IsRecaptchaRequired = true };
                    }

                    UserAuth userAuth = _userController.AuthenticateUserWithLinkCode(ip, linkCode);

                    var authCode = userAuth.AuthResult;
                    var isAcceptableAuthResultUserWithInviteCode = IsAcceptableAuthResultUserWithInviteCode(authCode, out var errorCode);
                    if (!isAcceptableAuthResultUserWithInviteCode)
                    {
                        _taskManager.WriteError($"Unacceptable Link Code, auth code result: {authCode}, username: {userAuth.Username}");
                        return new AuthResultBase<int>
                        {
                            IsRecaptchaRequired = captchaManager.AddFailedAttempt(),
                            Result = errorCode
                        };
                    }

                    bool isPeer = _userController.GetUserInternally(userAuth.Username).IsPeer;
                    int changePasswordResult = isPeer
                        ? _userController.ChangePeerPassword(userAuth.Username, password, ip)
                        : _userController.ChangeUserPassword(userAuth.Username, password, ip);

                    return new AuthResultBase<int>
                    {
                        IsRecaptchaRequired = RecaptchaResetOrAddFailedAttempt(changePasswordResult == 0, recaptcha, captchaManager),
                        Result = changePasswordResult
                    };
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    return new AuthResultBase<int>
                    {
                        IsRecaptchaRequired = captchaManager.AddFailedAttempt(),
                        Result = -120
                    };
                }
            }
        }

        /// <summary>
        /// Codes 0, 103, 105 and 108 are accepted with errorCode 0. Negative codes are rejected and
        /// passed through as the error. 101 and 104 are rejected as -119, and any other positive
        /// code as -133. Example: 104 returns false with errorCode -119.
        /// </summary>
        private static bool IsAcceptableAuthResultUserWithInviteCode(int resultAuthResultCode, out int errorCode)
        {
            switch (resultAuthResultCode)
            {
                case 0:
                case 103:
                case 105:
                case 108:
                    errorCode = 0;
                    return true;
                case < 0:
                    errorCode = resultAuthResultCode;
                    return false;
            }

            bool isValidCode = resultAuthResultCode switch
            {
                101 or 104 => true,
                _ => false
            };

            errorCode = isValidCode ? -119 : -133;

            return false;
        }

        #endregion

        /// <summary>
        /// Returns the user's password policy only for correct credentials, which may be an
        /// external token when isExternalLogin is set. Wrong credentials return an empty policy and
        /// a failed attempt. An exception returns an empty policy without touching captcha state.
        /// </summary>
        public AuthResultBase<UserPasswordPolicy> GetPasswordPolicyByPassword(string username, string password, bool isExternalLogin, string recaptcha, string ip)
        {
            var recaptchaManager = new RecaptchaManager(username, ip, _memoryCache, _systemController);
            try
            {
                if (!recaptchaManager.ValidateRecaptcha(recaptcha))
                {
                    _taskManager.WriteWarning($"Invalid recaptcha: " + recaptchaManager.RejectionReason);
                    return new AuthResultBase<UserPasswordPolicy>() { IsRecaptchaRequired = true, Result = new UserPasswordPolicy() };
                }

                UserInfoInternal user = _userController.GetUserByUsernameInternally(username);

                // In case wrong credentials provided
                // return empty result and count it as a failed request to prevent request flooding
                if (user == null || !IsPasswordValid(user, password, isExternalLogin))
                {
                    return new AuthResultBase<UserPasswordPolicy>() { IsRecaptchaRequired = recaptchaManager.AddFailedAttempt(), Result = new UserPasswordPolicy() };
                }

                recaptchaManager.ResetAttempts();
                UserPasswordPolicyExtended extendedPolicy = UserPasswordPolicyHelper.ParseUserPasswordPolicy(
                    _userController.GetUserSettings(user.UserId, UserSettings.TalleRex_POLICY)["PasswordPolicy"] ?? "");

                return new AuthResultBase<UserPasswordPolicy>() { Result = extendedPolicy.GetPolicy() };
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("AUTH", "GetPasswordPolicyByPassword"))
                {
                    _taskManager.WriteError(ex);
                    return new AuthResultBase<UserPasswordPolicy>() { Result = new UserPasswordPolicy() };
                }
            }
        }

        /// <summary>
        /// On failure it returns AddFailedAttempt's verdict on whether captcha is now required. On
        /// success it resets attempts only if a captcha was submitted, and it returns false in both
        /// success cases.
        /// </summary>
        private static bool RecaptchaResetOrAddFailedAttempt(bool isMethodSucceed, string recaptcha, RecaptchaManager recaptchaManager)
        {
            if (!isMethodSucceed)
            {
                return recaptchaManager.AddFailedAttempt();
            }

            if (!string.IsNullOrEmpty(recaptcha))
            {
                recaptchaManager.ResetAttempts();
            }

            return false;
        }
    }
}
