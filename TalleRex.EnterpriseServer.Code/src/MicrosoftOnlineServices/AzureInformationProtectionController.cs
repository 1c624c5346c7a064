/*
 * Stores, checks and uses each user's Azure Information Protection credentials. The client secret
 * is kept under the client id, and the refresh token is kept under the account name with '@' and
 * '.' turned into '-'; both go through the passwords controller under id 0. The tenant, client id,
 * account and label come from the user's AZURE_POLICY settings through AzurePolicyParameters.
 * Before either key is written, CheckAipKeyBelongsToCaller applies ownership rules.
 * CompleteAipAuthorization turns an OAuth code into the stored refresh token, and the health
 * check, label listing and document protection then rebuild AipClientOptions from both secrets to
 * drive an AzureInformationProtectionClient.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    [SuppressMessage("ReSharper", "ConvertToUsingDeclaration",
        Justification = "TalleRex: Fix false positives due to hook predefined comments")]
    public class AzureInformationProtectionController : IAzureInformationProtectionController
    {
        /// <summary>
        /// Scopes sent when redeeming the authorization code; offline_access is the standard OpenID
        /// Connect scope that makes the token endpoint return the refresh token that is stored
        /// afterwards.
        /// </summary>
        private const string AipOAuthScope = "openid offline_access";

        /// <summary>
        /// One secret store (id 0) holds both the client secret (key: client id) and the refresh
        /// token (key: mapped account name).
        /// </summary>
        private readonly Defer<IPasswordsController> _passwordsController;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly MipContextService _mipContextService;
        private readonly IDbContextFactory _dbContextFactory;

        public AzureInformationProtectionController(SecurityContext securityContext, Defer<IPasswordsController> passwordsController,
            Defer<IUserController> userController, ITaskManager taskManager, IHttpClientFactory httpClientFactory, MipContextService mipContextService, IDbContextFactory dbContextFactory)
        {
            _dbContextFactory = dbContextFactory;
            _securityContext = securityContext;
            _passwordsController = passwordsController;
            _userController = userController;
            _taskManager = taskManager;
            _httpClientFactory = httpClientFactory;
            _mipContextService = mipContextService;
        }
        /// <summary>
        /// Returns the refresh token stored for the effective user's AIP account. Any failure,
        /// including missing settings, yields null, so callers can't tell "not stored" from "lookup
        /// failed".
        /// </summary>
        public string GetAipRefreshToken()
        {
            try
            {
                var accountId = GetAipAccountId(new AzurePolicyParameters(_securityContext.User.EffectiveUserId, _userController.Value));
                return _passwordsController.Value.GetApplicationSecret(0, accountId);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Every refusal in CheckAipKeyBelongsToCaller uses this one message, so a blank value and
        /// a value held by someone else look the same to the caller.
        /// </summary>
        public const string AipKeyAccessDeniedMessage = "Access to the Azure Information Protection settings is denied.";

        /// <summary>
        /// Throws UnauthorizedAccessException unless the value may be written by the caller. The
        /// vaultKey delegate maps both sides before a case-insensitive comparison, so values that
        /// map to the same key count as the same key.
        /// </summary>
        private void CheckAipKeyBelongsToCaller(string propertyName, string value, Func<string, string> vaultKey)
        {
            // Runs before the administrator shortcut, so administrators also pass this context
            // check.
            _securityContext.CheckAccess();

            // Blank values are refused before any lookup, even for administrators.
            if (value.IsNullOrWhiteSpace())
            {
                throw new UnauthorizedAccessException(AipKeyAccessDeniedMessage);
            }

            // Administrators skip the ownership rules entirely.
            if (_securityContext.IsAdministrator)
            {
                return;
            }

            var userId = _securityContext.User.EffectiveUserId;
            // Only the caller's own settings count, without inheritance, so an inherited value is
            // not treated as owned.
            var existing = _userController.Value.GetUserSettingsWithoutInheritance(userId, UserSettings.AZURE_POLICY);
            var ownsValue = string.Equals(vaultKey(existing[propertyName]), vaultKey(value), StringComparison.OrdinalIgnoreCase);

            using (var context = _dbContextFactory.Create())
            {
                // Filtering on user, settings name and property happens in the query. ToList then
                // materializes the rows, so the vaultKey delegate runs in memory on each value.
                var owners = context.UserSettings
                    .Where(s => s.UserID != userId &&
                                s.SettingsName == UserSettings.AZURE_POLICY &&
                                s.PropertyName == propertyName)
                    .Select(s => new { s.UserID, s.PropertyValue })
                    .ToList()
                    .Where(s => string.Equals(vaultKey(s.PropertyValue), vaultKey(value), StringComparison.OrdinalIgnoreCase))
                    .Select(s => s.UserID)
                    .Distinct()
                    .ToList();

                // One holder the caller has no access to is enough to refuse, even if the caller
                // also holds the same key.
                var valueBelongsToAnotherUser = owners.Any(owner => !_securityContext.HasAccessToUserId(owner));

                // Examples: a user the caller can't access holds "a-b-c", so the write is denied.
                // Only accessible users hold it and the caller's own setting also maps to "a-b-c",
                // so it is allowed. If the caller's setting differs, it is denied. If nobody else
                // holds it, it is allowed.
                if (valueBelongsToAnotherUser || (!ownsValue && owners.Count > 0))
                {
                    throw new UnauthorizedAccessException(AipKeyAccessDeniedMessage);
                }
            }
        }

        public void SaveAipRefreshToken(string accountName, string refreshToken)
        {
            // The account name is checked rather than the token, because the mapped account name
            // is the slot the token is written to.
            CheckAipKeyBelongsToCaller(UserSettings.AIP_ACCOUNT_NAME, accountName, ToAccountVaultKey);
            SaveAipRefreshTokenCore(accountName, refreshToken);
        }

        private static string ToAccountVaultKey(string accountName) => accountName?.Replace("@", "-", true, CultureInfo.InvariantCulture).Replace(".", "-", true, CultureInfo.InvariantCulture);

        /// <summary>
        /// Writes without any ownership check. It is reached only after CheckAipKeyBelongsToCaller,
        /// or for the account taken from the caller's own policy in CompleteAipAuthorization.
        /// </summary>
        private void SaveAipRefreshTokenCore(string accountName, string refreshToken)
        {
            var accountVaultKey = ToAccountVaultKey(accountName);
            _passwordsController.Value.SaveApplicationSecret(0, accountVaultKey, refreshToken);
        }

        /// <summary>
        /// Static, so it is shared by every instance: health checks and document protection in this
        /// process run one at a time. GetSensitivityLabels does not take it.
        /// </summary>
        private static readonly object LockObject = new object();

        /// <summary>
        /// Returns false without starting a task when the code, tenant, client id, account or
        /// client secret is missing. It also returns false when the exchange yields no token.
        /// Exchange exceptions are logged on the task and rethrown.
        /// </summary>
        public async Task<bool> CompleteAipAuthorization(string authorizationCode, string redirectUri)
        {
            var userId = _securityContext.User.EffectiveUserId;
            var azurePolicy = new AzurePolicyParameters(userId, _userController.Value, false);
            // The secret is read only when a client id is set; otherwise it stays null, and the
            // check below rejects that.
            var clientSecret = string.IsNullOrEmpty(azurePolicy.AipClientId) ? null : _passwordsController.Value.GetApplicationSecretWithoutCache(0, azurePolicy.AipClientId);

            if (authorizationCode.IsNullOrEmpty() || azurePolicy.AipTenantId.IsNullOrEmpty() || azurePolicy.AipClientId.IsNullOrEmpty()
                || azurePolicy.AipAccountName.IsNullOrEmpty() || clientSecret.IsNullOrEmpty())
            {
                return false;
            }

            // The using block closes the task on every exit path, including the early false return
            // and a rethrow.
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "COMPLETE_AIP_AUTHORIZATION"))
            {
                try
                {
                    var oauth2Utils = new OAuth2Utils(_httpClientFactory);
                    var refreshToken = await oauth2Utils.GetRefreshTokenFromAuthorizationCode(azurePolicy.AipTenantId, azurePolicy.AipClientId, clientSecret,
                        authorizationCode, redirectUri, AipOAuthScope);

                    if (refreshToken.IsNullOrEmpty())
                    {
                        return false;
                    }

                    // The token is saved under the account name from the caller's policy, not
                    // under any name supplied by the client.
                    SaveAipRefreshTokenCore(azurePolicy.AipAccountName, refreshToken);
                    return true;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, "Failed to complete the Azure Information Protection OAuth authorization");
                    throw;
                }
            }
        }

        public bool CheckAipRefreshToken()
        {
            var azurePolicy = new AzurePolicyParameters(_securityContext.User.EffectiveUserId, _userController.Value);
            return CheckAipAccess(azurePolicy);
        }

        /// <summary>
        /// Returns true only when a client initialized with the stored credentials can fetch
        /// labels. An empty token returns false without contacting the service, and any exception
        /// is logged and mapped to false.
        /// </summary>
        private bool CheckAipAccess(AzurePolicyParameters azurePolicy)
        {
            var parameters = GetAipClientOptions(azurePolicy);

            if (parameters.RefreshToken.IsNullOrEmpty())
            {
                return false;
            }

            try
            {
                lock (LockObject)
                {
                    using (var aipClient = new AzureInformationProtectionClient(parameters, _httpClientFactory, _mipContextService))
                    {
                        aipClient.Initialize(_taskManager);
                        aipClient.GetSensitivityLabels();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.Write("AIP refresh-token health check failed for account '" + azurePolicy.AipAccountName + "': " + ex.Message);
                return false;
            }
        }

        public void SaveAipClientSecret(string secret, string clientId)
        {
            // Client ids are compared unchanged (identity mapping), still case-insensitively,
            // against other users' AIP_APP_CLIENT_ID settings.
            CheckAipKeyBelongsToCaller(UserSettings.AIP_APP_CLIENT_ID, clientId, id => id);

            _taskManager.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", nameof(SaveAipClientSecret), () =>
            {
                _passwordsController.Value.SaveApplicationSecret(0, clientId, secret);
            });
        }

        /// <summary>
        /// Returns the secret under the caller's configured client id, using the cached read;
        /// GetAipClientOptions uses the uncached one.
        /// </summary>
        public string GetAipClientSecret()
        {
            var azurePolicy = new AzurePolicyParameters(_securityContext.User.EffectiveUserId, _userController.Value);
            return _passwordsController.Value.GetApplicationSecret(0, azurePolicy.AipClientId);
        }

        /// <summary>
        /// Protects and labels a document with the caller's configured label and optional custom
        /// permissions, trying up to three times. outputFileName is set only when protection
        /// succeeds, and stays null on any throw.
        /// </summary>
        public byte[] ProtectDocumentAndAddLabel(byte[] document, CustomPermissions customPermissions, string fileExtension, string fileName, out string outputFileName)
        {
            byte[] result;
            string localOutFileName = null;
            outputFileName = null;

            var azurePolicy = new AzurePolicyParameters(_securityContext.User.EffectiveUserId, _userController.Value);

            // Fails fast with AIP_REFRESH_TOKEN_INVALID before any document check. The options are
            // built again below, which reads both secrets a second time.
            if (GetAipClientOptions(azurePolicy).RefreshToken.IsNullOrEmpty())
            {
                throw new BusinessErrorException(new BusinessError
                {
                    Code = "AIP_REFRESH_TOKEN_INVALID",
                    Message = "AIP Refresh Token is invalid. Please re-authenticate AIP account."
                });
            }

            try
            {
                // This exception is caught by the outer handler below, logged and rethrown
                // unchanged.
                if (document == null || document.Length == 0)
                {
                    throw new ArgumentNullException(nameof(document), "Protecting document can't be null or empty.");
                }

                var parameters = GetAipClientOptions(azurePolicy);

                lock (LockObject)
                {
                    result = null;
                    Exception lastException = null;

                    // Backoff grows linearly: 5 s after the first failure, 10 s after the second,
                    // and none after the third. That adds up to 15 s of sleeping while LockObject
                    // is held.
                    for (var attempt = 1; attempt <= 3; attempt++)
                    {
                        try
                        {
                            using (var aipClient = new AzureInformationProtectionClient(parameters, _httpClientFactory, _mipContextService))
                            {
                                _taskManager.Write($"AIP initialize (attempt {attempt}/3)");
                                aipClient.Initialize(_taskManager);

                                _taskManager.Write($"File protecting {fileName} {document.Length / 1024} Kb");
                                // Reset on every attempt, so a name from a failed attempt never
                                // survives.
                                localOutFileName = null;
                                result = aipClient.ProtectDocumentAndAddLabel(document, fileName, customPermissions?.Users, Convert(customPermissions?.Permissions),
                                    azurePolicy.AipLabelId, _taskManager, out localOutFileName);
                                // Cleared on success, so the check after the loop fires only when
                                // all three attempts failed.
                                lastException = null;

                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            lastException = ex;
                            _taskManager.WriteError(ex, $"AIP protect attempt {attempt}/3 failed");

                            if (attempt < 3)
                            {
                                Thread.Sleep(5000 * attempt);
                            }
                        }
                    }

                    // The last exception's text is wrapped into AIP_PROTECT_DOCUMENT_ERROR. This
                    // BusinessErrorException is itself caught by the outer handler, logged a
                    // second time and rethrown.
                    if (lastException != null)
                    {
                        throw new BusinessErrorException(new BusinessError
                        {
                            Code = "AIP_PROTECT_DOCUMENT_ERROR",
                            Message = $"Can't AddLabelAndProtectDocument after 3 attempts. Look on inner exception. {lastException}"
                        });
                    }

                    _taskManager.Write($"Protected {fileName} {result.Length / 1024} Kb");

                    // Still inside the lock, so consecutive protections in this process are always
                    // at least 3 s apart.
                    Thread.Sleep(3000);
                    _taskManager.Write("3 seconds delay is over");
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Can't AddAipLabelAndProtectDocument");
                throw;
            }

            outputFileName = localOutFileName;
            return result;
        }

        /// <summary>
        /// Uses the given user's policy rather than the caller's, and runs without LockObject.
        /// </summary>
        public AipLabel[] GetSensitivityLabels(int userId)
        {
            var azurePolicy = new AzurePolicyParameters(userId, _userController.Value);
            using (var aipClient = new AzureInformationProtectionClient(GetAipClientOptions(azurePolicy), _httpClientFactory, _mipContextService))
            {
                aipClient.Initialize(_taskManager);
                return aipClient.GetSensitivityLabels();
            }
        }

        /// <summary>
        /// Null-safe at every step: a null policy or account name gives null.
        /// </summary>
        public static string GetAipAccountId(AzurePolicyParameters azurePolicy) => azurePolicy?.AipAccountName?.Replace("@", "-", true, CultureInfo.InvariantCulture)
                ?.Replace(".", "-", true, CultureInfo.InvariantCulture);

        /// <summary>
        /// Secret read failures are swallowed. If the client-secret read throws, the refresh token
        /// is never read and stays empty, so callers see an empty RefreshToken and treat the
        /// account as not authorized.
        /// </summary>
        private AipClientOptions GetAipClientOptions(AzurePolicyParameters azurePolicy)
        {
            var clientSecret = string.Empty;
            var refreshToken = string.Empty;
            try
            {
                clientSecret = _passwordsController.Value.GetApplicationSecretWithoutCache(0, azurePolicy.AipClientId);
                refreshToken = _passwordsController.Value.GetApplicationSecretWithoutCache(0, GetAipAccountId(azurePolicy));
            }
            catch (Exception)
            {
            }

            return new AipClientOptions
            {
                AppName = azurePolicy.PartnerApplicationName,
                ClientId = azurePolicy.AipClientId,
                TenantId = azurePolicy.AipTenantId,
                ClientSecret = clientSecret,
                RefreshToken = refreshToken,
                AipUserName = azurePolicy.AipAccountName
            };
        }

        /// <summary>
        /// Maps each permission to its upper-case name; for example [View, Owner] becomes ["VIEW",
        /// "OWNER"]. Any other enum value throws ArgumentOutOfRangeException and aborts the whole
        /// conversion.
        /// </summary>
        private static string[] Convert(IEnumerable<Permission> permissions) => permissions.Select(p =>
        {
            switch (p)
            {
                case Permission.View:
                    return "VIEW";

                case Permission.Comment:
                    return "COMMENT";

                case Permission.Edit:
                    return "EDIT";

                case Permission.Owner:
                    return "OWNER";

                default:
                    throw new ArgumentOutOfRangeException(nameof(p), p, null);
            }
        })
            .ToArray();
    }
}
