/*
 * Finds Azure application credentials that are expiring and keeps a per-organization application
 * catalog up to date. Both jobs use ProcessActionForAllO365Organizations on the package of the
 * current top task, and the callback runs once for each organization. Expiration data from every
 * organization is collected into lists captured by the callback, then handed to the ticket-closing
 * and ticket-creating steps. Catalog collection merges three tenant readings into one set before
 * storing them. Consent-signal refresh writes catalog rows and tenant links straight through an EF
 * context. The ConnectWise client is built lazily, and building it is also what fills
 * _connectWisePolicySettings.
 */
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureApplicationsController : IAzureApplicationsController
    {
        private readonly Defer<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IConnectWisePolicy> _connectWisePolicy;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly IAzureIndexTicketImporter _azureIndexTicketImporter;
        private readonly NodaTime.IClock _clock;
        private readonly Lazy<ConnectWiseApiClient> _connectWiseApiClient;
        /// <summary>
        /// Not readonly because GetConnectWiseApiClient assigns it. It stays null until
        /// _connectWiseApiClient.Value has been read once, so any code that reads the settings must
        /// run after the client has been forced.
        /// </summary>
        private Lazy<ConnectWisePolicySettingsModel> _connectWisePolicySettings;
        private readonly IDbContextFactory _dbContextFactory;
        private readonly Defer<INotificationGroupProcessor> _notificationGroupProcessor;

        private const int ObjectIdLookupBatchSize = 500;
        private const int LongLivedSecretThresholdDays = 365;
        private const int DormantSignInThresholdDays = 90;
        private const int NewlyDiscoveredDays = 7;

        public AzureApplicationsController(Defer<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
                                           ITaskManager taskManager,
                                           Defer<IUserController> userController,
                                           Defer<IConnectWisePolicy> connectWisePolicy,
                                           Defer<IOrganizationController> organizationController,
                                           Defer<IPackageController> packageController,
                                           Defer<IMailHelper> mailHelper,
                                           IAzureIndexTicketImporter azureIndexTicketImporter,
                                           NodaTime.IClock clock,
                                           IDbContextFactory dbContextFactory,
                                           Defer<INotificationGroupProcessor> notificationGroupProcessor)
        {
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _taskManager = taskManager;
            _userController = userController;
            _connectWisePolicy = connectWisePolicy;
            _organizationController = organizationController;
            _packageController = packageController;
            _mailHelper = mailHelper;
            _azureIndexTicketImporter = azureIndexTicketImporter;
            _clock = clock;
            _dbContextFactory = dbContextFactory;
            _notificationGroupProcessor = notificationGroupProcessor;

            // Neither the ConnectWise settings nor the client are touched until the first use of
            // _connectWiseApiClient.Value. Lazy then caches the result for the lifetime of this
            // controller instance, and a null result is cached too.
            _connectWiseApiClient = new Lazy<ConnectWiseApiClient>(GetConnectWiseApiClient);
        }

        ConnectWiseApiClient GetConnectWiseApiClient()
        {
            // The Lazy(T value) constructor wraps a value that has already been read, so
            // GetSettings runs here, once for each client creation.
            _connectWisePolicySettings = new Lazy<ConnectWisePolicySettingsModel>(_connectWisePolicy.Value.GetSettings());

            // Returns null when the settings fail verification. Because the Lazy caches that null,
            // every later _connectWiseApiClient.Value in this instance is also null.
            if (!_connectWisePolicy.Value.VerifyConnectWiseSettings(_connectWisePolicySettings.Value))
                return null;

            return new ConnectWiseApiClient(_connectWisePolicySettings.Value.ApiUrl, _connectWisePolicySettings.Value.CompanyId, _connectWisePolicySettings.Value.PublicKey, _connectWisePolicySettings.Value.PrivateKey, _connectWisePolicySettings.Value.ClientId, _userController);
        }

        void CloseConnectWiseTicket(int ticketId)
        {
            // Reads the settings before it touches the client, so the client must already have
            // been created by an earlier call. When auto-close is off, the ticket is left
            // unchanged.
            if (!_connectWisePolicySettings.Value.TicketExpiringAzureAppsAutoCloseEnabled)
                return;

            // The board is looked up by the configured board name. If no board matches, the ticket
            // keeps its current status.
            ConnectWiseApiBoardInfo? board = _connectWiseApiClient.Value.GetBoardInfo(_connectWisePolicySettings.Value.TicketExpiringAzureAppsBoardName);
            if (board == null)
                return;

            var statuses = _connectWiseApiClient.Value.GetBoardStatuses(board.Id);

            // If no auto-close status name is configured, no status update is sent.
            if (!string.IsNullOrWhiteSpace(_connectWisePolicySettings.Value.TicketExpiringAzureAppsAutoCloseStatusName))
            {
                // Both names are trimmed and compared ignoring case, so a configured " Closed "
                // matches a board status named "closed". Find returns the first match only.
                ConnectWiseApiBoardStatusInfo? status = statuses.Find(x => String.Equals(x.Name.Trim(), _connectWisePolicySettings.Value.TicketExpiringAzureAppsAutoCloseStatusName.Trim(), StringComparison.InvariantCultureIgnoreCase));

                if (status != null)
                {
                    _connectWiseApiClient.Value.UpdateTicketStatus(ticketId, status.Id);
                }
            }
        }

        /// <summary>
        /// Every ticket field apart from the text, the company and the contact comes from the
        /// expiring-apps policy settings. The returned value is the ticket id from the ConnectWise
        /// API.
        /// </summary>
        int CreateConnectWiseTicket(string summary, string description, string customerConnectWiseCompanyId, string contactEmailAddress)
        {
            var createTicketModel = new ConnectWiseApiCreateTicketModel()
            {
                Summary = summary,
                InitialDescription = description,
                CompanyIdentifier = customerConnectWiseCompanyId,
                BoardName = _connectWisePolicySettings.Value.TicketExpiringAzureAppsBoardName,
                TypeName = _connectWisePolicySettings.Value.TicketExpiringAzureAppsTypeName,
                SubTypeName = _connectWisePolicySettings.Value.TicketExpiringAzureAppsSubTypeName,
                PriorityName = _connectWisePolicySettings.Value.TicketExpiringAzureAppsPriorityName,
                BudgetHours = _connectWisePolicySettings.Value.TicketExpiringAzureAppsBudgetHours,
                ContactEmailAddress = contactEmailAddress
            };

            return _connectWiseApiClient.Value.CreateTicket(createTicketModel);
        }

        /// <summary>
        /// organizationItemId 0 (the default) means all organizations. A positive value limits the
        /// work to that single organization item.
        /// </summary>
        public ApplicationExpiration[] GetApplicationsExpirationsReportData(int daysToExpire, string mailTo, bool testMode, IEnumerable<string> whiteList, bool skipAfterHours, int organizationItemId = 0)
        {
            var azureAllAppsData = new List<ApplicationExpiration>();
            var excludedOrgItemIds = new List<int>();

            // The two lists are shared across every per-organization callback and are read only
            // after ProcessActionForAllO365Organizations returns.
            _microsoftOnlineServiceUtils.Value.ProcessActionForAllO365Organizations(_taskManager.TopTask.PackageId, (org, packageId, settings, mos) =>
            {
                try
                {
                    if (organizationItemId > 0 && org.Id != organizationItemId)
                        return;

                    var orgGeneralSettings = _organizationController.Value.GetOrganizationGeneralSettings(org.Id);
                    // An excluded organization is recorded and logged, but its apps are still
                    // fetched and added below. It is filtered out only from the ticket-creation
                    // list, while the closing step still receives its apps.
                    if (orgGeneralSettings != null && orgGeneralSettings.ExcludeCheckingAzureExpiredApplications)
                    {
                        _taskManager.Write($"CheckingApplicationsExpirations for '{org.Name}' will be missed according to settings.");
                        excludedOrgItemIds.Add(org.Id);
                    }

                    PackageInfo spaceInfo = _packageController.Value.GetPackage(packageId);
                    // The owner of the package supplies the ConnectWise company id that is stamped
                    // on every app of this organization.
                    UserInfoInternal user = _userController.Value.GetUser(spaceInfo.UserId);

                    // TenantId is a nullable Guid. The "D" format gives the 36-character
                    // hyphenated form, and a missing tenant id is passed on as null.
                    string tenantId = settings.TenantId?.ToString("D", global::System.Globalization.CultureInfo.InvariantCulture);

                    // Whitelisted apps are dropped by display name, ignoring case. whiteList must
                    // not be null.
                    ApplicationExpiration[] apps = mos.GetApplicationsExpirations(tenantId)
                        .Where(a => !whiteList.Contains(a.AppDisplayName, StringComparer.InvariantCultureIgnoreCase)).ToArray();

                    foreach (ApplicationExpiration app in apps)
                    {
                        app.Organization = org;
                        app.ConnectWiseCompanyId = user.ConnectWiseCompanyId;
                    }

                    azureAllAppsData.AddRange(apps);

                    // The completion message is written only for organizations that were not
                    // excluded above.
                    if (excludedOrgItemIds.TrueForAll(x => x != org.Id))
                    {
                        _taskManager.Write($"GetApplicationsExpirations for '{org.Name}' completed");
                    }
                }
                catch (BusinessErrorException ex)
                {
                    // When the customer denies GDAP, the failure is logged only as a warning. Only
                    // BusinessErrorException is caught here.
                    if (settings.CustomerDeniesGdap)
                    {
                        _taskManager.WriteWarning($"GetApplicationsExpirations for '{org.Name}' failed. {ex.Message}");
                    }
                    else
                    {
                        _taskManager.WriteError(ex, $"GetApplicationsExpirations for '{org.Name}' failed");
                    }
                }
            });

            // This list ignores the expiration window and the excluded organizations. Apps from
            // every organization go to the closing step, minus the ones named
            // "TalleRex-Application".
            var desiredData = azureAllAppsData
                .Where(p => p.AppDisplayName != "TalleRex-Application")
                .ToList();

            CloseAzureAppsExpirationTickets(desiredData, daysToExpire, testMode);

            // The cutoff is now plus daysToExpire, and there is no lower bound, so credentials
            // that have already expired are kept. With daysToExpire = 30, an app expiring in 29
            // days or one that expired last week is kept, while one expiring in 31 days is
            // dropped. The clock is read again for each app.
            ApplicationExpiration[] expitingApps = azureAllAppsData
                .Where(p => p.AppDisplayName != "TalleRex-Application")
                .Where(p => p.ExpirationDate <= _clock.GetCurrentInstant().ToDateTimeUtc().AddDays(daysToExpire))
                .Where(p => excludedOrgItemIds.TrueForAll(x => x != p.Organization.Id))
                .ToArray();

            // Tickets are created only after the closing pass has run over the wider list.
            CreateAzureAppsExpirationTickets(expitingApps, mailTo, testMode, skipAfterHours);

            return expitingApps;
        }

        /// <summary>
        /// organizationItemId works as above: 0 means every organization, and a positive value
        /// means only that one.
        /// </summary>
        public void CollectApplicationsCatalog(int organizationItemId = 0)
        {
            _microsoftOnlineServiceUtils.Value.ProcessActionForAllO365Organizations(_taskManager.TopTask.PackageId, (org, packageId, settings, mos) =>
            {
                if (organizationItemId > 0 && org.Id != organizationItemId)
                    return;

                string tenantId = settings.TenantId?.ToString("D", global::System.Globalization.CultureInfo.InvariantCulture);
                // CollectOrgCatalog catches its own exceptions, so a failure in one organization
                // does not stop the loop over the others.
                CollectOrgCatalog(org.Id, org.Name, tenantId, settings.CustomerDeniesGdap, mos);
            });
        }

        /// <summary>
        /// Populates <c>AzureApplicationCatalog</c> and <c>AzureApplicationTenantLink</c>
        /// for a single client org from the registration hygiene, the consent audit and the
        /// service principal sign-in activity of its tenant.
        /// </summary>
        public void CollectOrgCatalog(int orgItemId, string orgName, string tenantId, bool customerDeniesGdap, MicrosoftOnlineServicesProxy mos)
        {
            try
            {
                // A null result from any reading becomes an empty array, so the merge still runs
                // with whichever readings came back.
                AppRegistrationHygieneItem[] hygiene = mos.GetAppRegistrationsHygiene(tenantId) ?? Array.Empty<AppRegistrationHygieneItem>();
                AppConsentAuditItem[] consentAudit = mos.GetConsentedAppsAudit(tenantId) ?? Array.Empty<AppConsentAuditItem>();
                AppSignInActivityItem[] signInActivity = mos.GetServicePrincipalSignInActivities(tenantId) ?? Array.Empty<AppSignInActivityItem>();

                // The merged list is passed to UpsertOrgCatalog. Its count is what the completion
                // message reports.
                List<CollectedApp> collected = MergeCollectedApps(hygiene, consentAudit, signInActivity);
                UpsertOrgCatalog(orgItemId, collected);
                _taskManager.Write($"CollectApplicationsCatalog for '{orgName}' completed: {collected.Count} apps");
            }
            catch (BusinessErrorException ex)
            {
                // Business errors for customers who deny GDAP are logged as warnings, the same way
                // as in the expiration report.
                if (customerDeniesGdap)
                {
                    _taskManager.WriteWarning($"CollectApplicationsCatalog for '{orgName}' failed. {ex.Message}");
                }
                else
                {
                    _taskManager.WriteError(ex, $"CollectApplicationsCatalog for '{orgName}' failed");
                }
            }
            catch (Exception ex)
            {
                // Any other exception is logged as an error whether or not GDAP is denied, and the
                // caller never sees it.
                _taskManager.WriteError(ex, $"CollectApplicationsCatalog for '{orgName}' failed");
            }
        }

        /// <summary>
        /// Merges the three discovery readings into one case-insensitive set:
        /// registration hygiene first, then the consent audit, then the sign-in activity.
        /// </summary>
        static List<CollectedApp> MergeCollectedApps(AppRegistrationHygieneItem[] hygiene, AppConsentAuditItem[] audit, AppSignInActivityItem[] signIn)
        {
            // Keys ignore case, so the same key read in different casing by two sources ends up in
            // one entry.
            var merged = new Dictionary<string, CollectedApp>(StringComparer.OrdinalIgnoreCase);

            MergeHygiene(merged, hygiene);
            MergeAudit(merged, audit);
            MergeSignIn(merged, signIn);

            // The returned list follows the dictionary's enumeration, which has no defined order.
            return merged.Values.ToList();
        }

        /// <summary>
        /// Refreshes the consent-signal columns (<c>RequestedPermissionsJson</c>,
        /// <c>RequiresAdminConsent</c>) for a single client org. Lighter than <see cref="CollectOrgCatalog"/>.
        /// </summary>
        public void RefreshOrgConsentSignals(int orgItemId, string tenantId, bool customerDeniesGdap, MicrosoftOnlineServicesProxy mos)
        {
            try
            {
                // A null result becomes an empty array, which makes UpsertOrgConsentSignals return
                // without opening a context.
                AppConsentSignalItem[] signals = mos.GetAppConsentSignals(tenantId) ?? Array.Empty<AppConsentSignalItem>();
                UpsertOrgConsentSignals(orgItemId, signals);
            }
            catch (BusinessErrorException ex)
            {
                if (customerDeniesGdap)
                {
                    _taskManager.WriteWarning($"RefreshConsentSignals for org {orgItemId} failed. {ex.Message}");
                }
                else
                {
                    _taskManager.WriteError(ex, $"RefreshConsentSignals for org {orgItemId} failed");
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"RefreshConsentSignals for org {orgItemId} failed");
            }
        }

        /// <summary>
        /// Merges consent-grant signals (requested permissions, admin consent requirement)
        /// into the catalog of an org. Missing catalog rows and tenant links are created;
        /// nothing is deleted.
        /// </summary>
        void UpsertOrgConsentSignals(int orgItemId, AppConsentSignalItem[] signals)
        {
            // With no signals, no database context is created and nothing is written.
            if (signals.Length == 0)
            {
                return;
            }

            // One timestamp is used for every row created or touched in this call.
            DateTime utcNow = _clock.GetCurrentInstant().ToDateTimeUtc();

            using EnterpriseServerContext db = _dbContextFactory.Create();

            // Blank app ids are dropped and duplicates are collapsed ignoring case before the
            // catalog query, so each id is asked for once.
            var signalAppIds = signals.Select(s => s.AppId).Where(a => !string.IsNullOrEmpty(a)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();

            Dictionary<string, AzureApplicationCatalogEntity> catalogByAppId = db.AzureApplicationCatalog
                .Where(c => signalAppIds.Contains(c.AppId))
                .ToList()
                .ToDictionary(c => c.AppId, StringComparer.OrdinalIgnoreCase);

            // Create any missing catalog rows up front so the link loop below has the EF ID
            // it needs.
            foreach (AppConsentSignalItem s in signals)
            {
                // Signals with blank ids are skipped. Adding each new entity to catalogByAppId
                // stops a repeated app id in signals from inserting a second catalog row.
                if (string.IsNullOrEmpty(s.AppId) || catalogByAppId.ContainsKey(s.AppId)) continue;

                var entity = new AzureApplicationCatalogEntity
                {
                    AppId = s.AppId,
                    DisplayName = s.DisplayName ?? s.AppId,
                    CreatedDateUtc = utcNow,
                    UpdatedDateUtc = utcNow
                };
                db.AzureApplicationCatalog.Add(entity);
                catalogByAppId[s.AppId] = entity;
            }
            // The new catalog rows receive their database Id only during this save. Before it,
            // they would not match any link below, and catalogIds would hold default values.
            db.SaveChanges();

            List<int> catalogIds = catalogByAppId.Values.Select(c => c.Id).ToList();
            // Only links of this organization are loaded. The dictionary is keyed by catalog Id,
            // not by app id.
            Dictionary<int, AzureApplicationTenantLinkEntity> linkByCatalogId = db.AzureApplicationTenantLink
                .Where(l => l.ItemId == orgItemId && catalogIds.Contains(l.ApplicationId))
                .ToDictionary(l => l.ApplicationId);

            foreach (AppConsentSignalItem signal in signals)
            {
                if (string.IsNullOrEmpty(signal.AppId)) continue;
                // The indexer cannot miss, because every non-blank app id was put in
                // catalogByAppId either by the query or by the creation loop above.
                AzureApplicationCatalogEntity catalog = catalogByAppId[signal.AppId];

                // The stored link value is compared as a string with this result, so a
                // re-serialized but identical permission set counts as unchanged.
                string newRequestedJson = SerializeOrNull(signal.RequestedPermissions);

                // A signal repeated for the same app finds either a link that existed before this
                // call or one added below, because new links are put in linkByCatalogId too.
                if (linkByCatalogId.TryGetValue(catalog.Id, out AzureApplicationTenantLinkEntity link))
                {
                    bool changed = false;
                    // Each field is overwritten only when it differs. The changed flag records
                    // whether anything was written.
                    if (link.RequestedPermissionsJson != newRequestedJson)
                    {
                        link.RequestedPermissionsJson = newRequestedJson;
                        changed = true;
                    }
                    if (link.RequiresAdminConsent != signal.RequiresAdminConsent)
                    {
                        link.RequiresAdminConsent = signal.RequiresAdminConsent;
                        changed = true;
                    }
                    // LastSeenUtc moves only when a value actually changed. An identical signal
                    // leaves the link, including its LastSeenUtc, as it was.
                    if (changed)
                    {
                        link.LastSeenUtc = utcNow;
                    }
                }
                else
                {
                    // No link yet — create one carrying the signal.
                    var newLink = new AzureApplicationTenantLinkEntity
                    {
                        ApplicationId = catalog.Id,
                        ItemId = orgItemId,
                        ResourceType = (byte)ProbeResourceType.OAuth2Sp,
                        RequestedPermissionsJson = newRequestedJson,
                        RequiresAdminConsent = signal.RequiresAdminConsent,
                        Status = signal.RequiresAdminConsent ? (byte)AzureApplicationStatus.AdminConsentRequired : (byte)AzureApplicationStatus.Active,
                        FirstSeenUtc = utcNow,
                        LastSeenUtc = utcNow
                    };
                    db.AzureApplicationTenantLink.Add(newLink);
                    linkByCatalogId[catalog.Id] = newLink;
                }
            }
            // One save commits all link updates and inserts. It is separate from the catalog save
            // above, so new catalog rows stay stored even if this save fails.
            db.SaveChanges();
        }
    }
}
