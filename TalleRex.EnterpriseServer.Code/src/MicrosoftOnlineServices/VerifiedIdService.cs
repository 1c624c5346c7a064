using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.VerifiedId;


namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Issues and verifies Verified ID credentials for organization users. Each account has at most
    /// one issuance row and one presentation row, and each row is moved forward by authenticated
    /// callbacks.
    /// </summary>
    public class VerifiedIdService
        : IVerifiedIdService
    {
        private readonly IDbContextFactory _dbContextFactory;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IMicrosoftOnlineServiceUtils> _mosUtils;
        private readonly Defer<IMicrosoftOnlineServicesController> _mosController;
        private readonly ITaskManager _taskManager;

        // Relative path of our callback endpoint (controller /api/Shared/VerifiedIdCallback, action Callback).
        public const string CallbackRelativePath = "/api/Shared/VerifiedIdCallback/Callback";
        // Relative path of our presentation-callback endpoint (same controller, action PresentationCallback).
        public const string PresentationCallbackRelativePath = "/api/Shared/VerifiedIdCallback/PresentationCallback";

        /// <summary>Verified ID match-confidence threshold: presentation results below this score are treated as a failed verification.</summary>
        private const int PresentationMatchConfidenceThreshold = 70;
        /// <summary>How long a pending (not yet scanned) presentation request is kept open before it expires.</summary>
        private const int PresentationTimeoutMinutes = 5;
        /// <summary>Marker prefix identifying a Verified ID callback api-key stored as a one-way hash.</summary>
        private const string CallbackKeyHashPrefix = "sha512:";

        // Callback submissions for a request row older than this are rejected: the row is
        // unique per account and callback state/api-key are stable for the whole validity
        // window, so an unbounded stale-signed-token replay would otherwise be able to
        // overwrite/hijack a later request.
        internal static readonly TimeSpan CallbackMaxAge = TimeSpan.FromHours(24);

        public VerifiedIdService(
            IDbContextFactory dbContextFactory,
            Defer<IUserController> userController,
            Defer<IOrganizationController> organizationController,
            Defer<IPackageController> packageController,
            Defer<IMicrosoftOnlineServiceUtils> mosUtils,
            Defer<IMicrosoftOnlineServicesController> mosController,
            ITaskManager taskManager)
        {
            _dbContextFactory = dbContextFactory;
            _userController = userController;
            _organizationController = organizationController;
            _packageController = packageController;
            _mosUtils = mosUtils;
            _mosController = mosController;
            _taskManager = taskManager;
        }

        /// <summary>
        /// Starts a new issuance and replaces any previous attempt for the account. Throws if the
        /// service is disabled, the user is outside the organization, a name part is missing, or
        /// the online service is unavailable.
        /// </summary>
        public VerifiedIdCredentialInfo CreateIssuanceRequest(int itemId, int accountId)
        {
            using (RunningBackgroundTask task = _taskManager.StartTask("VerifiedIdService", "CreateIssuanceRequest", accountId))
            {
                try
                {
                    bool enabled;
                    VerifiedIdIssuerConfig config = BuildConfig(itemId, out enabled);
                    if (!enabled)
                    {
                        throw new InvalidOperationException("Verified ID service is not enabled / configured.");
                    }

                    OrganizationUser generalSettings = _organizationController.Value.GetUserGeneralSettings(itemId, accountId);
                    // The ItemId comparison rejects an account that exists but belongs to another
                    // organization.
                    if (generalSettings == null || generalSettings.ItemId != itemId)
                        throw new InvalidOperationException(string.Format("User with Id {0} not found in organization {1}.", accountId, itemId));

                    VerifiedIdClaims claims = BuildClaims(generalSettings, itemId, accountId);
                    _taskManager.Write($"Verified ID claims for account {accountId}: GivenName='{claims.GivenName}', " +
                              $"FamilyName='{claims.FamilyName}', DisplayName='{claims.DisplayName}', " +
                              $"PhotoBase64UrlLength={claims.PhotoBase64Url?.Length ?? 0}");

                    // State and api-key are separate random values. State finds the row, and the
                    // api-key proves the callback came from the party given this request. "N"
                    // gives 32 hex digits with no dashes.
                    string state = Guid.NewGuid().ToString("N");
                    string apiKey = Guid.NewGuid().ToString("N");
                    // The PIN is returned to the caller and also passed to Entra. It is not stored
                    // in the row.
                    string pinCode = GeneratePin();

                    OrganizationO365Settings settings;
                    MicrosoftOnlineServicesProxy proxy = _mosUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
                    if (proxy == null)
                        throw new InvalidOperationException(string.Format("Microsoft Online service is not available for organization {0}.", itemId));

                    VerifiedIdIssuanceResult result = proxy.CreateVerifiedIdIssuanceRequest(config, claims, state, apiKey, pinCode);

                    // The row is written only after the Entra request succeeds. If that call
                    // throws, any previous row and its status are left as they were.
                    UpsertPendingRow(accountId, state, apiKey, result?.RequestId);

                    return new VerifiedIdCredentialInfo
                    {
                        Status = VerifiedIdCredentialStatus.Pending,
                        Url = result?.Url,
                        QrCodeImageBase64 = ExtractQrImageBase64(result?.QrCodeDataUri, result?.Url),
                        PinCode = pinCode,
                        Expiry = result?.Expiry ?? 0,
                        IssuedOn = DateTimeOffset.UtcNow,
                    };
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Starts a verification for a user who already holds an issued credential. The access
        /// token is stored so the outcome can be emailed later.
        /// </summary>
        public VerifiedIdPresentationInfo CreatePresentationRequest(int itemId, int accountId, Guid accessTokenId)
        {
            using (_taskManager.StartTask("VerifiedIdService", "CreatePresentationRequest", accountId))
            {
                try
                {
                    // Presentation requires a credential that has finished issuing. Pending,
                    // RequestRetrieved, IssuanceError and no row are all refused.
                    VerifiedIdCredentialInfo status = GetStatus(itemId, accountId);
                    if (status.Status != VerifiedIdCredentialStatus.IssuanceSuccessful)
                    {
                        throw new InvalidOperationException(string.Format(
                            "Cannot start Verified ID presentation for account {0}: Digital ID not set up.", accountId));
                    }

                    bool enabled;
                    VerifiedIdIssuerConfig config = BuildConfig(itemId, out enabled);
                    if (!enabled)
                    {
                        throw new InvalidOperationException("Verified ID service is not enabled / configured.");
                    }

                    string state = Guid.NewGuid().ToString("N");
                    string apiKey = Guid.NewGuid().ToString("N");

                    OrganizationO365Settings settings;
                    MicrosoftOnlineServicesProxy proxy = _mosUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
                    if (proxy == null)
                        throw new InvalidOperationException(string.Format("Microsoft Online service is not available for organization {0}.", itemId));

                    _taskManager.Write($"Verified ID presentation request for account {accountId}: IssuerDid='{config.IssuerDid}', " +
                              $"CredentialType='{config.CredentialType}', PresentationCallbackUrl='{config.PresentationCallbackUrl}', " +
                              $"MatchConfidenceThreshold={PresentationMatchConfidenceThreshold}");

                    VerifiedIdPresentationResult result = proxy.CreateVerifiedIdPresentationRequest(
                        config, state, apiKey, PresentationMatchConfidenceThreshold);

                    UpsertPendingPresentationRow(accountId, state, apiKey, result?.RequestId, accessTokenId);

                    return new VerifiedIdPresentationInfo
                    {
                        Status = VerifiedIdPresentationStatus.Pending,
                        Url = result?.Url,
                        QrCodeImageBase64 = ExtractQrImageBase64(result?.QrCodeDataUri, result?.Url),
                        Expiry = result?.Expiry ?? 0,
                    };
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        public VerifiedIdCredentialInfo GetStatus(int itemId, int accountId)
        {
            using (var ctx = _dbContextFactory.Create())
            {
                // The join on ExchangeAccounts limits the lookup to accounts of this organization.
                // Ordering by Id descending picks the newest row if more than one exists.
                VerifiedIdCredentialsEntity row = (from v in ctx.VerifiedIdCredentials
                                                   join a in ctx.ExchangeAccounts on v.AccountId equals a.AccountID
                                                   where a.AccountID == accountId && a.ItemID == itemId
                                                   orderby v.Id descending
                                                   select v).FirstOrDefault();
                if (row == null)
                {
                    return new VerifiedIdCredentialInfo { Status = VerifiedIdCredentialStatus.None };
                }

                return new VerifiedIdCredentialInfo
                {
                    Status = (VerifiedIdCredentialStatus)row.CredentialStatus,
                    IssuedOn = row.IssuedOn,
                };
            }
        }

        /// <summary>
        /// Reads the newest presentation and, as a side effect, saves the Expired status once the
        /// 5-minute window has passed.
        /// </summary>
        public VerifiedIdPresentationInfo GetPresentationStatus(int itemId, int accountId)
        {
            using (var ctx = _dbContextFactory.Create())
            {
                VerifiedIdPresentationsEntity row = (from p in ctx.VerifiedIdPresentations
                                                     join a in ctx.ExchangeAccounts on p.AccountId equals a.AccountID
                                                     where a.AccountID == accountId && a.ItemID == itemId
                                                     orderby p.Id descending
                                                     select p).FirstOrDefault();
                // With no row at all, the result is reported as Expired instead of a separate
                // "none" state, so callers treat it the same as a timed-out attempt.
                if (row == null)
                {
                    // No presentation attempt yet.
                    return new VerifiedIdPresentationInfo { Status = VerifiedIdPresentationStatus.Expired };
                }

                VerifiedIdPresentationStatus status = (VerifiedIdPresentationStatus)row.Status;

                // A Pending / RequestRetrieved attempt whose callback hasn't arrived within the
                // presentation window is treated as expired so the UI can offer a retry.
                if ((status == VerifiedIdPresentationStatus.Pending || status == VerifiedIdPresentationStatus.RequestRetrieved)
                    && row.CreatedOn.AddMinutes(PresentationTimeoutMinutes) < DateTimeOffset.UtcNow)
                {
                    // The expiry is written back, not just reported, so later presentation
                    // callbacks for this row are rejected as terminal.
                    status = VerifiedIdPresentationStatus.Expired;
                    row.Status = (int)status;
                    row.ModifiedOn = DateTimeOffset.UtcNow;
                    ctx.SaveChanges();
                    using (_taskManager.StartTask("VerifiedIdService", "PresentationResult", accountId))
                        _taskManager.WriteWarning($"Verified ID presentation expired for account {accountId}.");
                }

                return new VerifiedIdPresentationInfo
                {
                    Status = status,
                    MatchConfidenceScore = row.MatchConfidenceScore,
                };
            }
        }

        public void Reset(int itemId, int accountId)
        {
            using (_taskManager.StartTask("VerifiedIdService", "Reset", accountId))
            {
                try
                {
                    using (var ctx = _dbContextFactory.Create())
                    {
                        // Only issuance rows are removed. Presentation rows and recorded
                        // verifications for the account are left in place. The join on
                        // ExchangeAccounts limits the rows to accounts of this organization.
                        var rows = (from v in ctx.VerifiedIdCredentials
                                    join a in ctx.ExchangeAccounts on v.AccountId equals a.AccountID
                                    where a.AccountID == accountId && a.ItemID == itemId
                                    select v).ToList();
                        if (rows.Count > 0)
                        {
                            ctx.VerifiedIdCredentials.RemoveRange(rows);
                            ctx.SaveChanges();
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        public bool IsConfigured(int itemId)
        {
            try
            {
                bool enabled;
                BuildConfig(itemId, out enabled);
                return enabled;
            }
            catch (Exception)
            {
                // Any failure while reading the configuration, such as an unknown organization, is
                // reported as "not configured" instead of being thrown.
                return false;
            }
        }

        /// <summary>
        /// Applies an issuance callback. Requests that fail a check are logged and ignored, not
        /// thrown, so the caller cannot tell which check failed.
        /// </summary>
        public void HandleCallback(string state, string apiKey, string requestStatus)
        {
            using (_taskManager.StartTask("VerifiedIdService", "HandleCallback"))
            {
                try
                {
                    // An empty state is rejected before the database is queried, so it can never
                    // match a row whose CallbackState is null or empty.
                    if (string.IsNullOrEmpty(state))
                    {
                        _taskManager.WriteWarning("Verified ID callback without state - ignored.");
                        return;
                    }

                    using (var ctx = _dbContextFactory.Create())
                    {
                        // State is looked up across all accounts. It must be unique to work, and
                        // the Guid it comes from makes a collision practically impossible.
                        VerifiedIdCredentialsEntity row = ctx.VerifiedIdCredentials
                            .FirstOrDefault(x => x.CallbackState == state);
                        if (row == null)
                        {
                            _taskManager.WriteWarning("Verified ID callback with unknown state - ignored.");
                            return;
                        }

                        // Verify the per-request api-key the service sent to Entra during issuance.
                        if (!ApiKeyMatches(row.CallbackApiKey, apiKey))
                        {
                            _taskManager.WriteWarning("Verified ID callback api-key mismatch - ignored.");
                            return;
                        }

                        // Evaluate expiry against the row's timestamp: the row is unique per
                        // account and callback state/api-key are stable for the whole validity
                        // window, so without a bound a caller holding any pair of stale
                        // callback values could keep moving/overwriting a later request.
                        // Only open attempts are accepted: terminal states never need fresh
                        // signals and must not be rewritten by replayed callback values.
                        bool expired = IsCallbackExpired(row.IssuedOn);
                        // The age check runs first and the terminal-state check only when the row
                        // is still young. Either one is enough to reject the callback.
                        if (!expired)
                        {
                            int currentStatus = row.CredentialStatus;
                            // A row that is IssuanceSuccessful or IssuanceError is final. Pending
                            // and RequestRetrieved rows can still move, including RequestRetrieved
                            // arriving again.
                            if (currentStatus == (int)VerifiedIdCredentialStatus.IssuanceSuccessful
                                || currentStatus == (int)VerifiedIdCredentialStatus.IssuanceError)
                            {
                                expired = true;
                            }
                        }
                        if (expired)
                        {
                            _taskManager.WriteWarning($"Verified ID callback for a request that is no longer open - ignored.");
                            return;
                        }

                        VerifiedIdCredentialStatus? newStatus = MapCallbackStatus(requestStatus);
                        // Unknown or null statuses are logged and ignored. They neither change the
                        // status nor refresh ModifiedOn.
                        if (newStatus == null)
                        {
                            _taskManager.Write($"Verified ID callback status '{requestStatus}' - no state change.");
                            return;
                        }

                        // Only Pending or RequestRetrieved rows younger than CallbackMaxAge get
                        // this far.
                        row.CredentialStatus = (int)newStatus.Value;
                        row.ModifiedOn = DateTimeOffset.UtcNow;
                        ctx.SaveChanges();
                        _taskManager.Write($"Verified ID status updated to {newStatus.Value}.");
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Applies a presentation callback. A final outcome also records the user's verification
        /// and sends the notification.
        /// </summary>
        public void HandlePresentationCallback(string state, string apiKey, string requestStatus, double? matchConfidenceScore)
        {
            using (_taskManager.StartTask("VerifiedIdService", "HandlePresentationCallback"))
            {
                try
                {
                    if (string.IsNullOrEmpty(state))
                    {
                        _taskManager.WriteWarning("Verified ID presentation callback without state - ignored.");
                        return;
                    }

                    using (var ctx = _dbContextFactory.Create())
                    {
                        VerifiedIdPresentationsEntity row = ctx.VerifiedIdPresentations
                            .FirstOrDefault(x => x.CallbackState == state);
                        if (row == null)
                        {
                            _taskManager.WriteWarning("Verified ID presentation callback with unknown state - ignored.");
                            return;
                        }

                        // Verify the per-request api-key the service sent to Entra during the presentation request.
                        if (!ApiKeyMatches(row.CallbackApiKey, apiKey))
                        {
                            _taskManager.WriteWarning("Verified ID presentation callback api-key mismatch - ignored.");
                            return;
                        }

                        // As for issuance, expiry is judged from the row's own timestamp.
                        // Only open attempts are accepted: a terminal attempt never needs fresh
                        // signals and must not be rewritten by a replayed callback.
                        bool expired = IsCallbackExpired(row.CreatedOn);
                        // Same two-step rule as issuance, but measured from CreatedOn, the
                        // presentation row's timestamp.
                        if (!expired)
                        {
                            int currentStatus = row.Status;
                            // Expired counts as terminal here, and GetPresentationStatus may write
                            // it after 5 minutes. A late callback after that point is therefore
                            // dropped, even though it is well inside the 24-hour bound.
                            if (currentStatus == (int)VerifiedIdPresentationStatus.VerificationSuccessful
                                || currentStatus == (int)VerifiedIdPresentationStatus.VerificationFailed
                                || currentStatus == (int)VerifiedIdPresentationStatus.Expired)
                            {
                                expired = true;
                            }
                        }
                        if (expired)
                        {
                            _taskManager.WriteWarning($"Verified ID presentation callback for a request that is no longer open - ignored.");
                            return;
                        }

                        VerifiedIdPresentationStatus? newStatus = MapPresentationCallbackStatus(requestStatus);
                        if (newStatus == null)
                        {
                            _taskManager.Write($"Verified ID presentation callback status '{requestStatus}' - no state change.");
                            return;
                        }

                        row.Status = (int)newStatus.Value;
                        row.ModifiedOn = DateTimeOffset.UtcNow;
                        // A callback without a score keeps the score already stored. For example,
                        // a request_retrieved callback arriving after nothing else leaves the
                        // score null.
                        if (matchConfidenceScore != null)
                        {
                            row.MatchConfidenceScore = matchConfidenceScore;
                        }
                        ctx.SaveChanges();
                        _taskManager.Write($"Verified ID presentation status updated to {newStatus.Value}.");

                        // request_retrieved only updates the row. Only the two final outcomes go
                        // on to record a verification and send a notification.
                        if (newStatus != VerifiedIdPresentationStatus.VerificationSuccessful
                            && newStatus != VerifiedIdPresentationStatus.VerificationFailed)
                            return;

                        // Record (or overwrite) the user's verification on the hosting
                        // organization and notify via the access token.
                        bool succeeded = newStatus == VerifiedIdPresentationStatus.VerificationSuccessful;
                        // The row has already been saved at this point. If recording the
                        // verification or sending the email throws, the new status stays, and a
                        // retry of the same callback is then rejected as terminal.
                        _organizationController.Value.CreateUserVerification(row.AccountId, UserVerificationMethod.VerifiedId,
                            succeeded ? UserVerificationStatus.Allow : UserVerificationStatus.Deny);

                        // The access token is nullable on the entity and is always set on rows
                        // written by UpsertPendingPresentationRow. Without it, the verification is
                        // still recorded but no email is sent.
                        if (row.AccessTokenGuid != null)
                            _organizationController.Value.SendUSerVerificationNotificationEmail(row.AccessTokenGuid.Value, succeeded);

                        using (_taskManager.StartTask("VerifiedIdService", "PresentationResult", row.AccountId))
                        {
                            if (succeeded)
                                _taskManager.Write($"Verified ID presentation succeeded for account {row.AccountId}" +
                                          (matchConfidenceScore != null ? $" (match confidence {matchConfidenceScore})." : "."));
                            else
                                _taskManager.WriteWarning($"Verified ID presentation failed for account {row.AccountId}.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Throws when the organization is missing. The enabled flag is returned separately so
        /// callers choose their own error.
        /// </summary>
        private VerifiedIdIssuerConfig BuildConfig(int itemId, out bool enabled)
        {
            Organization org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
            {
                throw new InvalidOperationException(string.Format("Organization {0} not found.", itemId));
            }

            // The settings are read from the user who owns the organization's package, not from
            // the organization itself.
            PackageInfo package = _packageController.Value.GetPackage(org.PackageId);
            UserSettings configSettings = _userController.Value.GetUserSettings(package.UserId, UserSettings.VERIFIED_ID_CONFIG);

            // Anything that does not parse as a boolean, including a missing value, counts as
            // disabled.
            enabled = ParseBool(configSettings[UserSettings.VERIFIED_ID_ENABLED]);
            string baseCallback = configSettings[UserSettings.VERIFIED_ID_CALLBACK_BASE_URL];
            return new VerifiedIdIssuerConfig
            {
                TenantId = configSettings[UserSettings.VERIFIED_ID_TENANT_ID],
                ClientId = configSettings[UserSettings.VERIFIED_ID_CLIENT_ID],
                ClientSecret = configSettings[UserSettings.VERIFIED_ID_CLIENT_SECRET],
                IssuerDid = configSettings[UserSettings.VERIFIED_ID_ISSUER_DID],
                CredentialType = configSettings[UserSettings.VERIFIED_ID_CREDENTIAL_TYPE],
                ManifestUrl = configSettings[UserSettings.VERIFIED_ID_MANIFEST_URL],
                CallbackUrl = BuildCallbackUrl(baseCallback, CallbackRelativePath),
                PresentationCallbackUrl = BuildCallbackUrl(baseCallback, PresentationCallbackRelativePath),
                DisableFaceCheck = ParseBool(configSettings[UserSettings.VERIFIED_ID_DISABLE_FACE_CHECK]),
            };
        }

        /// <summary>
        /// Builds the Verified ID claims for the issuance from the enrolling user's own
        /// attributes - the service issues the credential for the authenticated user.
        /// </summary>
        private VerifiedIdClaims BuildClaims(OrganizationUser account, int itemId, int accountId)
        {
            string displayName = account.DisplayName;
            string given = account.FirstName;
            string family = account.LastName;
            // The display name is split only when both name fields are blank. If just one is set,
            // the split is skipped and the check below fails.
            if (string.IsNullOrWhiteSpace(given) && string.IsNullOrWhiteSpace(family))
            {
                SplitName(displayName, out given, out family);
            }

            // The Verified ID credential requires both a first name and a last name: a
            // single-word display name leaves one empty. Fail fast with a message the
            // enrolling user can act on instead.
            if (string.IsNullOrWhiteSpace(given) || string.IsNullOrWhiteSpace(family))
                throw new InvalidOperationException("Cannot issue a Verified ID credential for '" + displayName +
                    "': both First Name and Last Name must be set on the user (General Settings) - the credential requires both.");

            string photoBase64Url = null;
            try
            {
                byte[] photo = _mosController.Value.GetUserThumbnailPhoto(itemId, accountId);
                // An empty photo is treated like no photo.
                if (photo != null && photo.Length > 0)
                {
                    // The photo is base64-encoded and then URL-encoded, so characters like '+',
                    // '/' and '=' become percent escapes.
                    photoBase64Url = WebUtility.UrlEncode(Convert.ToBase64String(photo));
                }
            }
            catch (Exception ex)
            {
                // A missing/unreadable photo is not fatal - issue without one.
                _taskManager.WriteWarning("Verified ID: could not fetch user photo: " + ex.Message);
            }

            return new VerifiedIdClaims
            {
                GivenName = given,
                FamilyName = family,
                DisplayName = string.IsNullOrEmpty(displayName) ? account.UserPrincipalName : displayName,
                PhotoBase64Url = photoBase64Url,
            };
        }

        private void UpsertPendingRow(int accountId, string state, string apiKey, string requestId)
        {
            using (var ctx = _dbContextFactory.Create())
            {
                // Every earlier row for the account is deleted in the same SaveChanges that adds
                // the new one. At most one issuance attempt per account exists, and the old
                // state/api-key pair stops resolving.
                var existing = ctx.VerifiedIdCredentials.Where(x => x.AccountId == accountId).ToList();
                if (existing.Count > 0)
                {
                    ctx.VerifiedIdCredentials.RemoveRange(existing);
                }

                ctx.VerifiedIdCredentials.Add(new VerifiedIdCredentialsEntity
                {
                    AccountId = accountId,
                    CredentialStatus = (int)VerifiedIdCredentialStatus.Pending,
                    RequestId = requestId,
                    CallbackState = state,
                    CallbackApiKey = HashCallbackApiKey(apiKey),
                    IssuedOn = DateTimeOffset.UtcNow,
                });
                ctx.SaveChanges();
            }
        }

        private void UpsertPendingPresentationRow(int accountId, string state, string apiKey, string requestId, Guid accessTokenId)
        {
            // Replace any prior presentation attempt: there is at most one presentation
            // per account at a time (mirrors UpsertPendingRow for issuance).
            using (var ctx = _dbContextFactory.Create())
            {
                // Deleting the previous attempt also discards its outcome and score. From then on
                // GetPresentationStatus reports only the new attempt.
                var existing = ctx.VerifiedIdPresentations.Where(x => x.AccountId == accountId).ToList();
                if (existing.Count > 0)
                {
                    ctx.VerifiedIdPresentations.RemoveRange(existing);
                }

                ctx.VerifiedIdPresentations.Add(new VerifiedIdPresentationsEntity
                {
                    AccountId = accountId,
                    Status = (int)VerifiedIdPresentationStatus.Pending,
                    RequestId = requestId,
                    CallbackState = state,
                    CallbackApiKey = HashCallbackApiKey(apiKey),
                    AccessTokenGuid = accessTokenId,
                    CreatedOn = DateTimeOffset.UtcNow,
                });
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// Verified ID callback URL the service registers on the Entra request: the organization's base URL with the relative callback path appended.
        /// </summary>
        /// <param name="callbackBaseUrl">The administrator-configured Verified ID callback base URL (may be empty when not configured).</param>
        /// <param name="relativePath">The relative callback path, e.g. <c>/api/Shared/VerifiedIdCallback/Callback</c>.</param>
        /// <returns>The full callback URL, or null when no base URL is configured.</returns>
        private static string BuildCallbackUrl(string callbackBaseUrl, string relativePath)
        {
            // Without a base URL both callback URLs are null rather than bare relative paths.
            if (string.IsNullOrEmpty(callbackBaseUrl))
                return null;
            return callbackBaseUrl.TrimEnd('/') + relativePath;
        }

        /// <summary>
        /// Returns the raw PNG base64 of the QR code (no <c>data:image/png;base64,</c> prefix)
        /// from the data URI returned by the service.
        ///
        /// Fallback: when only a deep link is available, render it into a PNG
        /// server-side via QRCoder, since the browser can't render an openid:// URI in
        /// an &lt;img&gt;.
        /// </summary>
        private static string ExtractQrImageBase64(string qrDataUri, string url)
        {
            if (!string.IsNullOrEmpty(qrDataUri))
            {
                int commaIdx = qrDataUri.IndexOf(',');
                // Keeps everything after the first comma. Example:
                // "data:image/png;base64,iVBOR..." becomes "iVBOR...". A value with no comma is
                // returned whole.
                return commaIdx < 0 ? qrDataUri : qrDataUri.Substring(commaIdx + 1);
            }
            // Only used when Entra returns no data URI. With neither a data URI nor a URL, the
            // caller receives null.
            if (!string.IsNullOrEmpty(url))
                return RenderQrPngBase64(url);
            return null;
        }

        /// <summary>
        /// Renders an arbitrary payload (typically the openid:// deep link) as a
        /// base64-encoded PNG QR code via QRCoder.
        /// </summary>
        private static string RenderQrPngBase64(string payload)
        {
            using (QRCoder.QRCodeGenerator gen = new QRCoder.QRCodeGenerator())
            {
                // Error-correction level Q lets the code recover from roughly a quarter of damaged
                // modules, at the cost of a denser code.
                var data = gen.CreateQrCode(payload, QRCoder.QRCodeGenerator.ECCLevel.Q);
                var qrCode = new QRCoder.PngByteQRCode(data);
                // 20 pixels per module, with the standard quiet zone around the code so scanners
                // can find it.
                byte[] png = qrCode.GetGraphic(20, drawQuietZones: true);
                return Convert.ToBase64String(png);
            }
        }

        /// <summary>
        /// Maps an issuance-callback <c>requestStatus</c> onto the stored credential
        /// status. Issuance emits three values (request_retrieved, issuance_successful,
        /// issuance_error); any other value leaves the state unchanged.
        /// </summary>
        private static VerifiedIdCredentialStatus? MapCallbackStatus(string requestStatus)
        {
            // Matching ignores case, and null is treated as empty, which falls through to "no
            // change".
            switch ((requestStatus ?? string.Empty).ToLowerInvariant())
            {
                case "request_retrieved":
                    return VerifiedIdCredentialStatus.RequestRetrieved;
                case "issuance_successful":
                    return VerifiedIdCredentialStatus.IssuanceSuccessful;
                case "issuance_error":
                    return VerifiedIdCredentialStatus.IssuanceError;
                default:
                    return null;
            }
        }

        private static VerifiedIdPresentationStatus? MapPresentationCallbackStatus(string requestStatus)
        {
            switch ((requestStatus ?? string.Empty).ToLowerInvariant())
            {
                case "request_retrieved":
                    return VerifiedIdPresentationStatus.RequestRetrieved;
                case "presentation_verified":
                    return VerifiedIdPresentationStatus.VerificationSuccessful;
                case "presentation_error":
                    return VerifiedIdPresentationStatus.VerificationFailed;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only true, in any letter case, returns true. Null and unparseable text return false.
        /// </summary>
        private static bool ParseBool(string value)
        {
            bool result;
            return bool.TryParse(value, out result) && result;
        }

        private static string GeneratePin()
        {
            // Upper bound is exclusive, giving 0..9999. "D4" pads it, so 42 becomes "0042" and
            // every PIN is four digits.
            return RandomNumberGenerator.GetInt32(0, 10000).ToString("D4", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Computes the at-rest representation of a per-request callback api-key: a
        /// one-way hash carrying the <see cref="CallbackKeyHashPrefix"/> marker. A DB leak
        /// then does not yield a live key that lets an attacker forge service callbacks
        /// for an open issuance/presentation attempt until it expires.
        /// </summary>
        internal static string HashCallbackApiKey(string apiKey)
        {
            // Null or empty input comes back unchanged instead of being hashed, so an absent key
            // stays absent in storage. ApiKeyMatches then rejects it.
            return string.IsNullOrEmpty(apiKey) ? apiKey : CallbackKeyHashPrefix + CryptoUtils.CreateCodeHash(apiKey);
        }

        /// <summary>True when the stored value is a hashed (at-rest) callback api-key.</summary>
        internal static bool IsHashedCallbackApiKey(string stored)
        {
            // Ordinal comparison, so only the exact lowercase "sha512:" marker counts. Null is
            // never treated as hashed.
            return stored != null && stored.StartsWith(CallbackKeyHashPrefix, StringComparison.Ordinal);
        }

        /// <summary>
        /// Verifies a caller-supplied callback api-key against the stored value. A hashed
        /// store hashes the supplied key and compares; a legacy plaintext store compares
        /// the key as given. Both use a constant-time comparison.
        /// </summary>
        internal static bool ApiKeyMatches(string storedKey, string suppliedKey)
        {
            // A missing stored key or a missing supplied key never matches, so a row saved without
            // an api-key cannot be driven by a callback that also omits one.
            if (string.IsNullOrEmpty(storedKey) || string.IsNullOrEmpty(suppliedKey))
                return false;
            // Which form to compare is decided by the stored value's prefix. A stored "sha512:..."
            // value is compared with the hash of the supplied key. Any other stored value is
            // compared with the supplied key as given.
            string expected = IsHashedCallbackApiKey(storedKey) ? HashCallbackApiKey(suppliedKey) : suppliedKey;
            // The comparison is byte-wise over UTF-8 and takes the same time wherever the first
            // difference falls. Inputs of different lengths simply return false.
            return CryptographicOperations.FixedTimeEquals(
                global::System.Text.Encoding.UTF8.GetBytes(storedKey), global::System.Text.Encoding.UTF8.GetBytes(expected));
        }

        /// <summary>
        /// The callback is stale when more than <see cref="CallbackMaxAge"/> has elapsed
        /// since the stored UTC timestamp for that request. The stored row is, by design,
        /// stable for its whole validity window (same state/api-key/request-id for the
        /// same account), so a replayed callback must not remain able to re-drive a later
        /// attempt indefinitely.
        /// </summary>
        private static bool IsCallbackExpired(DateTimeOffset requestCreatedOn)
        {
            // Strictly greater than, so a callback exactly 24 hours after the row's timestamp is
            // still accepted. The timestamp is written as UtcNow when the row is created, so both
            // sides are UTC.
            return DateTimeOffset.UtcNow - requestCreatedOn > CallbackMaxAge;
        }

        private static void SplitName(string displayName, out string given, out string family)
        {
            // Best-effort "First Last" split; falls back to treating the whole
            // display name as the given name.
            given = displayName;
            family = null;
            if (string.IsNullOrWhiteSpace(displayName))
            {
                return;
            }

            int space = displayName.IndexOf(' ');
            // Only the first space splits the name. "Ann Marie Lee" gives "Ann" and "Marie Lee". A
            // leading space, or no space at all, leaves the whole name as the given name and no
            // family name.
            if (space > 0)
            {
                given = displayName.Substring(0, space);
                // Trimming removes extra spaces after the split. A name ending in a space ("Ann ")
                // gives an empty family name, which BuildClaims then rejects.
                family = displayName.Substring(space + 1).Trim();
            }
        }
    }
}
