/*
 * Exposes tenant-level reports for an organization item as HTTP POST actions on the partial
 * esMicrosoftOnlineServicesController. The reports cover Azure resources, backup vaults, network
 * and DNS, virtual machines, data collection, Microsoft 365 and Copilot usage, OAuth2 grants and
 * audit log queries. No action does its own work: each passes its arguments, in order and
 * unchanged, to the method of the same name on _microsoftOnlineServicesController and returns that
 * result as is. Validation, defaults and error handling therefore all come from that inner method.
 * Every action takes an int itemId marked [OrgItemId], and the only state the actions share is
 * that field.
 */
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Sql;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ActivityLog;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;
using TalleRex.Providers.Base.MicrosoftOnlineServices.RecoveryServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DataProtection;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ResourceManagement;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Network;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Compute;
using TalleRex.Providers.Base.MicrosoftOnlineServices.LogAnalytics;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DataCollectionRules;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Copilot;

namespace TalleRex.EnterpriseServer.Controllers {
    public partial class esMicrosoftOnlineServicesController : ControllerBase {

        /// <summary>
        /// Every action in this file carries HttpPost, even the lookups, along with Access at
        /// Provider role access and AiExposed. Here the resource group and server names go through
        /// without a null or empty check, so whatever the caller sends reaches the inner method.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureSqlServerAuditingSettings GetTenantSqlServerAuditingSettings([OrgItemId] int itemId, string resourceGroupName, string serverName) {
            // The settings object comes back exactly as the inner controller built it, with no
            // mapping or filtering in between.
            return _microsoftOnlineServicesController.GetTenantSqlServerAuditingSettings(itemId, resourceGroupName, serverName);
        }

        /// <summary>
        /// Neither bound is converted or compared here. A DateTime whose Kind is Local or
        /// Unspecified, or a fromUtc later than toUtc, reaches the inner method as sent.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureActivityLogEvent[] GetTenantActivityLog([OrgItemId] int itemId, System.DateTime fromUtc, System.DateTime toUtc) {
            return _microsoftOnlineServicesController.GetTenantActivityLog(itemId, fromUtc, toUtc);
        }

        /// <summary>
        /// The vault list needs only the organization item id, while the two vault actions that
        /// follow also need a resource group name and a vault name.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureRecoveryServicesVaultItem[] GetTenantRecoveryServicesVaults([OrgItemId] int itemId) {
            return _microsoftOnlineServicesController.GetTenantRecoveryServicesVaults(itemId);
        }

        /// <summary>
        /// The resource group name and vault name together identify one vault. Both are forwarded
        /// as plain strings with no check on their form.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureRecoveryServicesVaultConfig GetTenantRecoveryServicesVaultBackupConfig([OrgItemId] int itemId, string resourceGroupName, string vaultName) {
            return _microsoftOnlineServicesController.GetTenantRecoveryServicesVaultBackupConfig(itemId, resourceGroupName, vaultName);
        }

        /// <summary>
        /// This uses the same resource group and vault parameters as the backup config action
        /// above, but it returns an array of job items instead of one config object.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureBackupJobItem[] GetTenantRecoveryServicesBackupJobs([OrgItemId] int itemId, string resourceGroupName, string vaultName) {
            return _microsoftOnlineServicesController.GetTenantRecoveryServicesBackupJobs(itemId, resourceGroupName, vaultName);
        }

        /// <summary>
        /// This is a separate family from the Recovery Services actions above: it has its own item
        /// type here and its own config type in the next action.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureBackupVaultItem[] GetTenantBackupVaults([OrgItemId] int itemId) {
            return _microsoftOnlineServicesController.GetTenantBackupVaults(itemId);
        }

        /// <summary>
        /// This mirrors the Recovery Services config action, taking the same resource group and
        /// vault name pair but returning AzureBackupVaultConfig.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureBackupVaultConfig GetTenantBackupVaultConfig([OrgItemId] int itemId, string resourceGroupName, string vaultName) {
            return _microsoftOnlineServicesController.GetTenantBackupVaultConfig(itemId, resourceGroupName, vaultName);
        }

        /// <summary>
        /// The lock list is scoped only by the organization item, with no resource group parameter.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureResourceLockItem[] GetTenantResourceLocks([OrgItemId] int itemId) {
            return _microsoftOnlineServicesController.GetTenantResourceLocks(itemId);
        }

        /// <summary>
        /// This is the first of six network listings that all take only itemId and return an array,
        /// so none of them can narrow the result by resource group from this layer.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureNetworkSecurityGroupItem[] GetTenantNetworkSecurityGroups([OrgItemId] int itemId) {
            return _microsoftOnlineServicesController.GetTenantNetworkSecurityGroups(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzurePublicIpAddressItem[] GetTenantPublicIpAddresses([OrgItemId] int itemId) {
            return _microsoftOnlineServicesController.GetTenantPublicIpAddresses(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureNetworkInterfaceItem[] GetTenantNetworkInterfaces([OrgItemId] int itemId) {
            return _microsoftOnlineServicesController.GetTenantNetworkInterfaces(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureApplicationGatewayItem[] GetTenantApplicationGateways([OrgItemId] int itemId) {
            return _microsoftOnlineServicesController.GetTenantApplicationGateways(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureVpnGatewayItem[] GetTenantVpnGateways([OrgItemId] int itemId) {
            return _microsoftOnlineServicesController.GetTenantVpnGateways(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureBastionHostItem[] GetTenantBastionHosts([OrgItemId] int itemId) {
            return _microsoftOnlineServicesController.GetTenantBastionHosts(itemId);
        }

        /// <summary>
        /// Zones are listed per organization item. The record set action that follows then selects
        /// one zone by resource group and zone name.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureDnsZoneItem[] GetTenantDnsZones([OrgItemId] int itemId) {
            return _microsoftOnlineServicesController.GetTenantDnsZones(itemId);
        }

        /// <summary>
        /// The zone name is forwarded exactly as given, with no trimming or case change, so any
        /// matching happens in the inner method.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureDnsRecordSetItem[] GetTenantDnsZoneRecordSets([OrgItemId] int itemId, string resourceGroupName, string zoneName) {
            return _microsoftOnlineServicesController.GetTenantDnsZoneRecordSets(itemId, resourceGroupName, zoneName);
        }

        /// <summary>
        /// Virtual machines are listed by item alone, and the extension action that follows selects
        /// one machine by resource group and vmName.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureVirtualMachineItem[] GetTenantVirtualMachines([OrgItemId] int itemId) {
            return _microsoftOnlineServicesController.GetTenantVirtualMachines(itemId);
        }

        /// <summary>
        /// The extension list for one machine is returned as an array of AzureVmExtensionItem with
        /// no post-processing.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureVmExtensionItem[] GetTenantVirtualMachineExtensions([OrgItemId] int itemId, string resourceGroupName, string vmName) {
            return _microsoftOnlineServicesController.GetTenantVirtualMachineExtensions(itemId, resourceGroupName, vmName);
        }

        /// <summary>
        /// Managed disks are listed separately from the virtual machines above, again scoped only
        /// by itemId.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureManagedDiskItem[] GetTenantManagedDisks([OrgItemId] int itemId) {
            return _microsoftOnlineServicesController.GetTenantManagedDisks(itemId);
        }

        /// <summary>
        /// This is the one action in this file whose Access attribute names
        /// MicrosoftOnlineLogAnalyticsRead instead of MicrosoftOnlineRead. Keep that difference
        /// when copying or reordering the attribute blocks.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineLogAnalyticsRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureLogAnalyticsTableItem[] GetTenantLogAnalyticsWorkspaceTables([OrgItemId] int itemId, string resourceGroupName, string workspaceName) {
            return _microsoftOnlineServicesController.GetTenantLogAnalyticsWorkspaceTables(itemId, resourceGroupName, workspaceName);
        }

        /// <summary>
        /// Endpoints are listed for the whole organization item, while the association action that
        /// follows narrows by resource group.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AzureDataCollectionEndpointItem[] GetTenantDataCollectionEndpoints([OrgItemId] int itemId) {
            return _microsoftOnlineServicesController.GetTenantDataCollectionEndpoints(itemId);
        }

        /// <summary>
        /// This takes a resource group but no rule name, and it returns
        /// DataCollectionRuleAssociationModel rather than an Item-suffixed type like its
        /// neighbours.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public DataCollectionRuleAssociationModel[] GetTenantDataCollectionRuleAssociations([OrgItemId] int itemId, string resourceGroupName) {
            return _microsoftOnlineServicesController.GetTenantDataCollectionRuleAssociations(itemId, resourceGroupName);
        }

        /// <summary>
        /// The period string is forwarded without parsing. It is the only period-based report here
        /// that returns a typed array; the ones that follow return a string.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public CopilotUsageUserDetailItem[] GetTenantCopilotUsageUserDetail([OrgItemId] int itemId, string period) {
            return _microsoftOnlineServicesController.GetTenantCopilotUsageUserDetail(itemId, period);
        }

        /// <summary>
        /// This is the first of seven period-based usage reports that return a string. The text is
        /// passed back untouched, so it is the caller, not this controller, that interprets its
        /// format.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public string GetTenantOffice365ActiveUserDetail([OrgItemId] int itemId, string period) {
            return _microsoftOnlineServicesController.GetTenantOffice365ActiveUserDetail(itemId, period);
        }

        /// <summary>
        /// This takes the same itemId and period pair as the report above and also returns a raw
        /// string.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public string GetTenantEmailActivityUserDetail([OrgItemId] int itemId, string period) {
            return _microsoftOnlineServicesController.GetTenantEmailActivityUserDetail(itemId, period);
        }

        /// <summary>
        /// The period goes through unvalidated, so an unsupported value is handled, or rejected,
        /// only by the inner method.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public string GetTenantTeamsUserActivityUserDetail([OrgItemId] int itemId, string period) {
            return _microsoftOnlineServicesController.GetTenantTeamsUserActivityUserDetail(itemId, period);
        }

        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public string GetTenantOneDriveActivityUserDetail([OrgItemId] int itemId, string period) {
            return _microsoftOnlineServicesController.GetTenantOneDriveActivityUserDetail(itemId, period);
        }

        /// <summary>
        /// This follows the same pass-through pattern as the other string reports, with no caching
        /// or transformation at this layer.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public string GetTenantSharePointActivityUserDetail([OrgItemId] int itemId, string period) {
            return _microsoftOnlineServicesController.GetTenantSharePointActivityUserDetail(itemId, period);
        }

        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public string GetTenantOffice365ServicesUserCounts([OrgItemId] int itemId, string period) {
            // This returns a raw string like the user detail reports above, but it is named for
            // per-service user counts rather than per-user rows.
            return _microsoftOnlineServicesController.GetTenantOffice365ServicesUserCounts(itemId, period);
        }

        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public string GetTenantMailboxUsageDetail([OrgItemId] int itemId, string period) {
            // The mailbox usage report also comes back as an unparsed string for the given period.
            return _microsoftOnlineServicesController.GetTenantMailboxUsageDetail(itemId, period);
        }

        /// <summary>
        /// This is the only action here that returns a bool. It takes no period, so the answer
        /// depends on the organization item alone.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public bool GetTenantReportNamesConcealed([OrgItemId] int itemId) {
            return _microsoftOnlineServicesController.GetTenantReportNamesConcealed(itemId);
        }

        /// <summary>
        /// The Copilot summary and trend reports return strings, unlike
        /// GetTenantCopilotUsageUserDetail above, which returns typed items.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public string GetTenantCopilotUserCountSummary([OrgItemId] int itemId, string period) {
            return _microsoftOnlineServicesController.GetTenantCopilotUserCountSummary(itemId, period);
        }

        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public string GetTenantCopilotUserCountTrend([OrgItemId] int itemId, string period) {
            return _microsoftOnlineServicesController.GetTenantCopilotUserCountTrend(itemId, period);
        }

        /// <summary>
        /// This returns every grant in one array. The page action that follows returns a slice of
        /// the same report instead.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public OAuth2PermissionGrantReportItem[] GetTenantOAuth2PermissionGrants([OrgItemId] int itemId) {
            return _microsoftOnlineServicesController.GetTenantOAuth2PermissionGrants(itemId);
        }

        /// <summary>
        /// The pageSize value is forwarded with no bounds check, and the pageToken is treated as
        /// opaque; a null or empty token is passed on as given.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public OAuth2PermissionGrantsPage GetTenantOAuth2PermissionGrantsPage([OrgItemId] int itemId, int pageSize, string pageToken) {
            return _microsoftOnlineServicesController.GetTenantOAuth2PermissionGrantsPage(itemId, pageSize, pageToken);
        }

        /// <summary>
        /// The daysBack value is forwarded with no range check. The result is an AuditLogQuery, the
        /// same type returned by the general audit query below.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed]
        public AuditLogQuery StartTenantCopilotInteractionAuditQuery([OrgItemId] int itemId, int daysBack) {
            return _microsoftOnlineServicesController.StartTenantCopilotInteractionAuditQuery(itemId, daysBack);
        }

        /// <summary>
        /// The AiExposed text on this action describes a long-running query, its time range and its
        /// filters. This method only forwards the arguments, so none of those rules are checked in
        /// it.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.MicrosoftOnlineRead, RoleAccessType.Provider)]
        [AiExposed("Microsoft 365 audit log - Starts a Purview (unified audit log) search of the organization's (itemId) Microsoft 365 tenant and returns the query with its Id. Purview searches run for minutes: poll GetTenantAuditLogQueryStatus with the Id until Status is \"succeeded\" (or \"failed\"), then read GetTenantAuditLogQueryRecordsPage, looping on NextPageToken. Range: fromUtc is required; toUtc defaults to now (a future end is cut at now); a time without an offset is UTC; the start must be before the end and no earlier than 180 days ago (the Purview limit). Filters, at least one required (a search with none would return the whole tenant's log): operations (activity names, e.g. FileAccessed, FileDownloaded, FileModified, FileDeleted, SharingSet, SharingInvitationCreated, AnonymousLinkCreated, AddedToGroup, UserLoggedIn, UserLoginFailed, New-InboxRule, Set-Mailbox, Add member to role.), userPrincipalNames (who did it), recordTypes (Graph auditLogRecordType values in camelCase, e.g. sharePointFileOperation, sharePointSharingOperation, azureActiveDirectory, azureActiveDirectoryStsLogon, exchangeAdmin, exchangeItem), objectIds (the object acted on, e.g. a file or site URL), freeText (matched anywhere in the record, e.g. an IP address or a file name). Filters of different kinds are combined with AND; several values of one kind with OR. For one mailbox's operations SearchMailOperationsAuditLog is quicker; for Copilot use StartTenantCopilotInteractionAuditQuery. Not available for an organization without a Microsoft 365 tenant.")]
        public AuditLogQuery StartTenantAuditLogQuery([OrgItemId] int itemId, System.DateTime fromUtc, System.DateTime? toUtc, string[] operations, string[] userPrincipalNames, string[] recordTypes, string[] objectIds, string freeText) {
            // The eight arguments go through in declaration order. A null toUtc, null filter
            // arrays and a null freeText all reach the inner method unchanged.
            return _microsoftOnlineServicesController.StartTenantAuditLogQuery(itemId, fromUtc, toUtc, operations, userPrincipalNames, recordTypes, objectIds, freeText);
        }
    }
}
