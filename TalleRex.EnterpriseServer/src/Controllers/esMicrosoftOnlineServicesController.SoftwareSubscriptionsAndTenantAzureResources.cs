/*
 * Exposes Microsoft online services, software subscription and tenant Azure resource operations as
 * HTTP POST endpoints on a partial controller class. Each endpoint carries an access attribute
 * that names the permission area and access level it needs. Parameter attributes such as
 * OrgItemId, PackageId and UserId mark which argument identifies the object being scoped. Most
 * methods pass their arguments unchanged to the class's _microsoftOnlineServicesController field
 * and return its result, while the demo PDF goes to _azureSubscriptionsController instead. Apart
 * from a fixed false argument in SecurityDefaultsEnabled, only GetAllMsolServices adds logic of
 * its own, filtering by the caller's account type and packages through _securityContext.
 */
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureCost;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureStorageAccounts;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Databases;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderForCloud;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Sql;
using TalleRex.Providers.Base.ResultObjects;
using System;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace TalleRex.EnterpriseServer.Controllers
{
    public partial class esMicrosoftOnlineServicesController : ControllerBase
    {
        #region O365 FullQuotaSusbscriptions

        /// <summary>
        /// Needs Modify on organization configuration for the organization named by itemId. It
        /// returns void, so the client gets no result object and any failure can only surface as an
        /// exception.
        /// </summary>
        [HttpPost]
        [AccessAttribute(PeerPerm.OrganizationConfiguration, RoleAccessType.Modify)]
        public void UnsetFullQuotaSubscriptions([OrgItemId] int itemId)
        {
            _microsoftOnlineServicesController.UnsetFullQuotaSubscriptions(itemId);
        }

        /// <summary>
        /// Uses the same gate and input as UnsetFullQuotaSubscriptions; the two endpoints differ
        /// only in which delegate method runs.
        /// </summary>
        [HttpPost]
        [AccessAttribute(PeerPerm.OrganizationConfiguration, RoleAccessType.Modify)]
        public void SetFullQuotaSubscriptions([OrgItemId] int itemId)
        {
            _microsoftOnlineServicesController.SetFullQuotaSubscriptions(itemId);
        }
        #endregion

        /// <summary>
        /// The subscription endpoints need Modify on service usage and hand back the delegate's
        /// ResultObject unchanged. Activation takes only the offer, while cancel and auto-renew
        /// also take the subscription Guid.
        /// </summary>
        [HttpPost]
        [AccessAttribute(PeerPerm.ServiceUsage, RoleAccessType.Modify)]
        public ResultObject ActivateSoftwareSubscription([OrgItemId] int itemId, string offerId)
            => _microsoftOnlineServicesController.ActivateSoftwareSubscriptionExecute(itemId, offerId);

        /// <summary>
        /// Identifies the subscription by both offerId and subscriptionId. Neither value is checked
        /// here, so a null offer or an empty Guid goes straight to the delegate.
        /// </summary>
        [HttpPost]
        [AccessAttribute(PeerPerm.ServiceUsage, RoleAccessType.Modify)]
        public ResultObject CancelSoftwareSubscription([OrgItemId] int itemId, string offerId, Guid subscriptionId)
            => _microsoftOnlineServicesController.CancelSoftwareSubscriptionExecute(itemId, offerId, subscriptionId);

        /// <summary>
        /// Takes the same inputs and gate as cancel; only the delegate method differs.
        /// </summary>
        [HttpPost]
        [AccessAttribute(PeerPerm.ServiceUsage, RoleAccessType.Modify)]
        public ResultObject EnableAutoRenewSoftwareSubscription([OrgItemId] int itemId, string offerId, Guid subscriptionId)
            => _microsoftOnlineServicesController.EnableAutoRenewSoftwareSubscriptionExecute(itemId, offerId, subscriptionId);

        /// <summary>
        /// Both configuration checks only read global settings, so View access is enough. They take
        /// no parameters and report a plain bool.
        /// </summary>
        [HttpPost]
        [AccessAttribute(PeerPerm.GlobalSettings, RoleAccessType.View)]
        [AiExposed]
        public bool IsMsolServiceConfigured() => _microsoftOnlineServicesController.IsMsolServiceConfigured();

        [HttpPost]
        [AccessAttribute(PeerPerm.GlobalSettings, RoleAccessType.View)]
        public bool VerifyRefreshToken() => _microsoftOnlineServicesController.VerifyRefreshToken();

        /// <summary>
        /// Unlike the two checks above, this needs Modify on global settings. It awaits the
        /// delegate's task and returns its bool, and the UserId attribute tags which argument
        /// identifies the user.
        /// </summary>
        [HttpPost]
        [AccessAttribute(PeerPerm.GlobalSettings, RoleAccessType.Modify)]
        public async Task<bool> CompletePartnerCenterAuthorization([UserId] int userId, string authorizationCode, string redirectUri) => await _microsoftOnlineServicesController.CompletePartnerCenterAuthorization(userId, authorizationCode, redirectUri);

        /// <summary>
        /// Needs reseller View access for the package given in packageId, and returns the
        /// delegate's billing profile as is.
        /// </summary>
        [HttpPost]
        [AccessAttribute(PeerPerm.Reseller, RoleAccessType.View)]
        [AiExposed]
        public PartnerBillingProfile GetPartnerBillingProfile([PackageId(false)] int packageId)
        {
            return _microsoftOnlineServicesController.GetPartnerBillingProfile(packageId);
        }

        /// <summary>
        /// Carries no permission requirement; the note in the attribute gives the justification. It
        /// returns raw PDF bytes from the Azure subscriptions controller rather than the Microsoft
        /// online services one.
        /// </summary>
        [HttpPost]
        [UnrestrictedAccess("No sensitive data")]
        public byte[] GetDemoPdfDocument() => _azureSubscriptionsController.GetDemoPdfDocument();

        /// <summary>
        /// Access is tied to the userId argument rather than to a permission area, so the body does
        /// the remaining filtering itself.
        /// </summary>
        [HttpPost]
        [UnrestrictedAccessSecuredByUserId]
        [AiExposed]
        public ServiceInfo[] GetAllMsolServices([UserId] int userId)
        {
            // Returns an empty array before any delegate call when neither of the two lowest bits
            // of the account type is set. For example, a value of 4 gives 4 & 3 = 0 and an empty
            // result, while 5 gives 1 and goes on.
            if (((int)_securityContext.AccountType & 3) == 0)
            {
                return Array.Empty<ServiceInfo>();
            }

            var result = _microsoftOnlineServicesController.GetAllMsolServices(userId);
            // Administrators see every service the delegate returns. Other callers keep only
            // services on which the security context reports a package, so a caller with no
            // packages gets an empty array. HasPackageOnService is called once per returned
            // service.
            return _securityContext.IsAdministrator
                ? result
                : result.Where(s => _securityContext.HasPackageOnService(s.ServiceId)).ToArray();
        }

        /// <summary>
        /// Workspace diagnostic settings are split by access level: View to read, Add to create and
        /// Modify to update. Reads are scoped by both itemId and workspaceId.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Workspaces, RoleAccessType.View)]
        [AiExposed]
        public DiagnosticSettingsModel[] GetDiagnosticSettings([OrgItemId] int itemId, string workspaceId)
        {
            return _microsoftOnlineServicesController.GetDiagnosticSettings(itemId, workspaceId);
        }

        /// <summary>
        /// Create and update take the whole data model with no OrgItemId-tagged argument, and
        /// return the delegate's int unchanged.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Workspaces, RoleAccessType.Add)]
        public int CreateDiagnosticSetting(CreateOrUpdateOfDiagnosticSettingsDataModel data)
        {
            return _microsoftOnlineServicesController.CreateDiagnosticSetting(data);
        }

        [HttpPost]
        [Access(PeerPerm.Workspaces, RoleAccessType.Modify)]
        public int UpdateDiagnosticSetting(CreateOrUpdateOfDiagnosticSettingsDataModel data)
        {
            return _microsoftOnlineServicesController.UpdateDiagnosticSetting(data);
        }

        [HttpPost]
        [Access(PeerPerm.Workspaces, RoleAccessType.View)]
        public bool SecurityDefaultsEnabled([OrgItemId] int itemId)
        {
            // The delegate's second argument is fixed to false here, so callers of this endpoint
            // cannot choose it.
            return _microsoftOnlineServicesController.SecurityDefaultsEnabled(itemId, false);
        }

        [HttpPost]
        [Access(PeerPerm.Workspaces, RoleAccessType.Modify)]
        public void UpdateSecurityDefaultsEnabled([OrgItemId] int itemId, bool isEnabled)
        {
            // Needs workspace Modify, one level above the read endpoint, and returns nothing.
            _microsoftOnlineServicesController.UpdateSecurityDefaultsEnabled(itemId, isEnabled);
        }

        #region Azure Management (ARM)

        /// <summary>
        /// On top of organization View, AccountTypes limits this endpoint to the admin account
        /// context. It returns the OrganizationUser for accountId within the item.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View, AccountTypes = TalleRex.Base.Access.PeerPermContext.Admin)]
        public OrganizationUser GetInfoForTestPurpose([OrgItemId] int itemId, int accountId)
        {
            return _microsoftOnlineServicesController.GetInfoForTestPurpose(itemId, accountId);
        }

        /// <summary>
        /// The ARM read endpoints below all require organization View and are keyed by itemId. The
        /// storage, SQL and flexible-server calls also take resourceGroupName together with an
        /// account or server name, passed through without checks.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureResource[] GetTenantAzureStorageAccountResources([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetTenantAzureStorageAccountResources(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureStorageAccountsItem[] GetTenantStorageAccounts([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetTenantStorageAccounts(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureStorageContainerItem[] GetTenantStorageContainers([OrgItemId] int itemId,
            string resourceGroupName, string accountName)
        {
            return _microsoftOnlineServicesController.GetTenantStorageContainers(itemId, resourceGroupName, accountName);
        }

        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureStorageDataProtection GetTenantStorageDataProtection([OrgItemId] int itemId,
            string resourceGroupName, string accountName)
        {
            return _microsoftOnlineServicesController.GetTenantStorageDataProtection(itemId, resourceGroupName, accountName);
        }

        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureAdvisorRecommendationItem[] GetTenantAdvisorRecommendations([OrgItemId] int itemId, string category)
        {
            return _microsoftOnlineServicesController.GetTenantAdvisorRecommendations(itemId, category);
        }

        /// <summary>
        /// The cost query passes the date range and grouping options straight through. Nothing here
        /// checks that from precedes to.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureCostQueryResult GetTenantAzureCosts([OrgItemId] int itemId,
            DateTime from, DateTime to, string groupDimension, string groupTagKey, bool daily, bool amortized)
        {
            return _microsoftOnlineServicesController.GetTenantAzureCosts(itemId, from, to, groupDimension, groupTagKey, daily, amortized);
        }

        /// <summary>
        /// All the metric query arguments go through unchanged, including top and orderBy. No range
        /// or format checks are made at this layer.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureMetricQueryResult GetTenantAzureResourceMetrics([OrgItemId] int itemId, string resourceId,
            string metricNames, string aggregation, DateTime from, DateTime to, string interval, string filter, int top, string orderBy)
        {
            return _microsoftOnlineServicesController.GetTenantAzureResourceMetrics(itemId, resourceId, metricNames, aggregation, from, to, interval, filter, top, orderBy);
        }

        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureStorageTierUsage GetTenantStorageTierUsage([OrgItemId] int itemId,
            string resourceGroupName, string accountName)
        {
            return _microsoftOnlineServicesController.GetTenantStorageTierUsage(itemId, resourceGroupName, accountName);
        }

        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureReservationRecommendationItem[] GetTenantReservationRecommendations([OrgItemId] int itemId, string lookBackPeriod)
        {
            return _microsoftOnlineServicesController.GetTenantReservationRecommendations(itemId, lookBackPeriod);
        }

        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureReservationItem[] GetPartnerReservations([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetPartnerReservations(itemId);
        }

        /// <summary>
        /// Narrows utilization to one reservation by its order id and reservation id, over the from
        /// to to range, with daily passed as a flag.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureReservationUtilizationItem[] GetPartnerReservationUtilization([OrgItemId] int itemId, string reservationOrderId, string reservationId, bool daily, DateTime from, DateTime to)
        {
            return _microsoftOnlineServicesController.GetPartnerReservationUtilization(itemId, reservationOrderId, reservationId, daily, from, to);
        }

        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureSqlServerItem[] GetTenantSqlServers([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetTenantSqlServers(itemId);
        }

        /// <summary>
        /// The SQL server firewall lookup returns AzureSqlFirewallRuleItem and is scoped to one
        /// server by resource group and server name.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureSqlFirewallRuleItem[] GetTenantSqlServerFirewallRules([OrgItemId] int itemId,
            string resourceGroupName, string serverName)
        {
            return _microsoftOnlineServicesController.GetTenantSqlServerFirewallRules(itemId, resourceGroupName, serverName);
        }

        /// <summary>
        /// Defender plans, secure score and security contacts are three separate tenant reads with
        /// the same gate. Of the three, only the secure score returns a single object rather than
        /// an array.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureDefenderPlanItem[] GetTenantDefenderPlans([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetTenantDefenderPlans(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureDefenderSecureScore GetTenantDefenderSecureScore([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetTenantDefenderSecureScore(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureDefenderSecurityContactItem[] GetTenantDefenderSecurityContacts([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetTenantDefenderSecurityContacts(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureMySqlServerItem[] GetTenantMySqlFlexibleServers([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetTenantMySqlFlexibleServers(itemId);
        }

        /// <summary>
        /// The MySQL and PostgreSQL firewall rule lookups share the AzureDbFirewallRuleItem result
        /// type, unlike the SQL server lookup.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureDbFirewallRuleItem[] GetTenantMySqlFlexibleServerFirewallRules([OrgItemId] int itemId,
            string resourceGroupName, string serverName)
        {
            return _microsoftOnlineServicesController.GetTenantMySqlFlexibleServerFirewallRules(itemId, resourceGroupName, serverName);
        }

        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzurePostgreSqlServerItem[] GetTenantPostgreSqlFlexibleServers([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetTenantPostgreSqlFlexibleServers(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureDbFirewallRuleItem[] GetTenantPostgreSqlFlexibleServerFirewallRules([OrgItemId] int itemId,
            string resourceGroupName, string serverName)
        {
            return _microsoftOnlineServicesController.GetTenantPostgreSqlFlexibleServerFirewallRules(itemId, resourceGroupName, serverName);
        }

        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureCosmosDbAccountItem[] GetTenantCosmosDbAccounts([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetTenantCosmosDbAccounts(itemId);
        }

        /// <summary>
        /// Database security and backup policies are both scoped to one server by resource group
        /// and server name, and return arrays from the delegate as is.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureSqlDatabaseSecurityItem[] GetTenantSqlDatabaseSecurity([OrgItemId] int itemId,
            string resourceGroupName, string serverName)
        {
            return _microsoftOnlineServicesController.GetTenantSqlDatabaseSecurity(itemId, resourceGroupName, serverName);
        }

        [HttpPost]
        [Access(PeerPerm.Organizations, RoleAccessType.View)]
        [AiExposed]
        public AzureSqlDatabaseBackupPolicy[] GetTenantSqlDatabaseBackupPolicies([OrgItemId] int itemId,
            string resourceGroupName, string serverName)
        {
            return _microsoftOnlineServicesController.GetTenantSqlDatabaseBackupPolicies(itemId, resourceGroupName, serverName);
        }

        #endregion

    }
}
