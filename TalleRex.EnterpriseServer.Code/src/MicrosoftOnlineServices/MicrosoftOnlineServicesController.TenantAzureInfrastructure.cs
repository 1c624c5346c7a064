/*
 * Exposes per-tenant read queries over cloud infrastructure as thin wrappers on a provider
 * service. The queries cover databases, backup vaults, networking, DNS, compute, monitoring, key
 * vaults, certificates and sign-in logs. Each method first resolves the provider and the tenant
 * record from the item id through _microsoftOnlineServiceUtils. It then either short-circuits or
 * forwards the call, passing the tenant record and any resource group or resource name unchanged.
 * Most methods require the tenant to have an Azure plan id and turn a null provider result into an
 * empty array, while the three single-object getters return null instead. The two sign-in methods
 * check the tenant id rather than the plan id.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ActivityLog;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Compute;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Databases;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DataCollectionRules;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DataProtection;
using TalleRex.Providers.Base.MicrosoftOnlineServices.KeyVault;
using TalleRex.Providers.Base.MicrosoftOnlineServices.LogAnalytics;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Network;
using TalleRex.Providers.Base.MicrosoftOnlineServices.RecoveryServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ResourceManagement;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Sql;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Web;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController: IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Lists firewall rules for one MySQL flexible server, identified by resource group and
        /// server name, both forwarded as given.
        /// </summary>
        public AzureDbFirewallRuleItem[] GetTenantMySqlFlexibleServerFirewallRules(int itemId, string resourceGroupName, string serverName)
        {
            // One call yields both the provider and the tenant data; tenantData comes back through
            // the out parameter and is read by both the plan check and the provider call.
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            // With no Azure settings or no plan id the provider is never contacted and an empty
            // array is returned; the ?. makes missing OrganizationAzureSettings count the same as
            // a null plan id. Otherwise a null provider result also becomes an empty array, so
            // this method never returns null.
            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetMySqlFlexibleServerFirewallRules(tenantData, resourceGroupName, serverName) ?? [];
        }

        /// <summary>
        /// Needs only the tenant, not a resource group; it uses the same plan check and empty-array
        /// fallback as the MySQL firewall rule query.
        /// </summary>
        public AzurePostgreSqlServerItem[] GetTenantPostgreSqlFlexibleServers(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetPostgreSqlFlexibleServers(tenantData) ?? [];
        }

        /// <summary>
        /// Same shape as the MySQL firewall rule query, but routed to the PostgreSQL provider
        /// method.
        /// </summary>
        public AzureDbFirewallRuleItem[] GetTenantPostgreSqlFlexibleServerFirewallRules(int itemId, string resourceGroupName, string serverName)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetPostgreSqlFlexibleServerFirewallRules(tenantData, resourceGroupName, serverName) ?? [];
        }

        /// <summary>
        /// Returns every account the provider reports for the tenant, or an empty array when no
        /// plan id is set.
        /// </summary>
        public AzureCosmosDbAccountItem[] GetTenantCosmosDbAccounts(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetCosmosDbAccounts(tenantData) ?? [];
        }

        /// <summary>
        /// Server-scoped: the resource group and server name pick which SQL server's databases are
        /// reported.
        /// </summary>
        public AzureSqlDatabaseSecurityItem[] GetTenantSqlDatabaseSecurity(int itemId, string resourceGroupName, string serverName)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetSqlDatabaseSecurity(tenantData, resourceGroupName, serverName) ?? [];
        }

        /// <summary>
        /// An empty array here means either no plan id or no policies returned; callers cannot tell
        /// the two apart.
        /// </summary>
        public AzureSqlDatabaseBackupPolicy[] GetTenantSqlDatabaseBackupPolicies(int itemId, string resourceGroupName, string serverName)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetSqlDatabaseBackupPolicies(tenantData, resourceGroupName, serverName) ?? [];
        }

        /// <summary>
        /// A single settings object is returned, so the no-plan case yields null rather than an
        /// empty array. A null from the provider also passes through unchanged, so callers must
        /// null-check.
        /// </summary>
        public AzureSqlServerAuditingSettings GetTenantSqlServerAuditingSettings(int itemId, string resourceGroupName, string serverName)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                null :
                microsoftOnlineServices.GetSqlServerAuditingSettings(tenantData, resourceGroupName, serverName);
        }

        /// <summary>
        /// The time range is forwarded as given, with no ordering or span check here; any limit on
        /// fromUtc and toUtc is left to the provider.
        /// </summary>
        public AzureActivityLogEvent[] GetTenantActivityLog(int itemId, DateTime fromUtc, DateTime toUtc)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetActivityLog(tenantData, fromUtc, toUtc) ?? [];
        }

        /// <summary>
        /// Checks the tenant id rather than the Azure plan, so a tenant with no plan id can still
        /// get a summary.
        /// </summary>
        public LegacyAuthSignInSummaryItem[] GetTenantLegacyAuthSignInSummary(int itemId, int days)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);
            // The "D" format gives the hyphenated GUID form. Because of tenantData?., a null
            // tenant record and a null TenantId both leave tenantGuid null.
            var tenantGuid = tenantData?.TenantId?.ToString("D");

            // days is forwarded without clamping, unlike in GetUserSignInLogs, so any range rule
            // is the provider's.
            return tenantGuid == null ?
                [] :
                microsoftOnlineServices.GetLegacyAuthSignInSummary(tenantGuid, days) ?? [];
        }

        /// <summary>
        /// Fetches one user's sign-in entries for a window ending now, waiting synchronously on the
        /// provider's async call.
        /// </summary>
        public SignInLogModel[] GetUserSignInLogs(int itemId, string userPrincipalName, int days)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);
            var tenantGuid = tenantData?.TenantId?.ToString("D");

            // This runs after the provider lookup, so the item id is resolved even when the user
            // name is blank. A null, empty or whitespace name returns an empty array instead of
            // issuing a query.
            if (tenantGuid == null || string.IsNullOrWhiteSpace(userPrincipalName))
            {
                return [];
            }

            // Non-positive days fall back to a 7-day window, and positive values are capped at
            // TenantSignInMaxDaysBack. For example, days 0 or -5 gives 7, and days 3 gives 3
            // unless the cap is smaller.
            var daysBack = days <= 0 ? 7 : Math.Min(days, TenantSignInMaxDaysBack);
            var to = DateTimeOffset.UtcNow;
            // The window ends at the current UTC time; with daysBack 7, from is exactly seven days
            // before to, time of day included.
            var from = to.AddDays(-daysBack);
            // The property is changed on the provider instance returned above before the query, so
            // it covers that call; it is not reset afterwards.
            microsoftOnlineServices.Timeout = TimeSpan.FromMinutes(30);
            // Blocks the calling thread until the async query finishes. GetAwaiter().GetResult()
            // rethrows the original exception rather than wrapping it in an AggregateException.
            var rows = microsoftOnlineServices.GetSignInLogsBetaAsync(tenantGuid, userPrincipalName, from, to).GetAwaiter().GetResult();

            // The returned sequence is copied into an array, and a null result becomes an empty
            // array.
            return rows?.ToArray() ?? [];
        }

        /// <summary>
        /// Lists vaults for the whole tenant; the config and job queries below take one vault's
        /// resource group and name.
        /// </summary>
        public AzureRecoveryServicesVaultItem[] GetTenantRecoveryServicesVaults(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetRecoveryServicesVaults(tenantData) ?? [];
        }

        /// <summary>
        /// Single-object result: null means either no plan id or nothing returned by the provider.
        /// </summary>
        public AzureRecoveryServicesVaultConfig GetTenantRecoveryServicesVaultBackupConfig(int itemId, string resourceGroupName, string vaultName)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                null :
                microsoftOnlineServices.GetRecoveryServicesVaultBackupConfig(tenantData, resourceGroupName, vaultName);
        }

        /// <summary>
        /// Jobs are scoped to one vault by resource group and vault name, both forwarded as given.
        /// </summary>
        public AzureBackupJobItem[] GetTenantRecoveryServicesBackupJobs(int itemId, string resourceGroupName, string vaultName)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetRecoveryServicesBackupJobs(tenantData, resourceGroupName, vaultName) ?? [];
        }

        /// <summary>
        /// Uses the same plan check and empty-array fallback as the Recovery Services vault list,
        /// but calls the provider's backup vault query.
        /// </summary>
        public AzureBackupVaultItem[] GetTenantBackupVaults(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetBackupVaults(tenantData) ?? [];
        }

        /// <summary>
        /// Like the Recovery Services config getter, this returns null without a plan id and passes
        /// a provider null through.
        /// </summary>
        public AzureBackupVaultConfig GetTenantBackupVaultConfig(int itemId, string resourceGroupName, string vaultName)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                null :
                microsoftOnlineServices.GetBackupVaultConfig(tenantData, resourceGroupName, vaultName);
        }

        /// <summary>
        /// Tenant-wide lock listing; there is no resource group filter at this level.
        /// </summary>
        public AzureResourceLockItem[] GetTenantResourceLocks(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetResourceLocks(tenantData) ?? [];
        }

        /// <summary>
        /// Each networking listing from here on takes only the tenant and uses the same plan check.
        /// </summary>
        public AzureNetworkSecurityGroupItem[] GetTenantNetworkSecurityGroups(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetNetworkSecurityGroups(tenantData) ?? [];
        }

        /// <summary>
        /// Returns an empty array when the tenant has no plan id or the provider returns null.
        /// </summary>
        public AzurePublicIpAddressItem[] GetTenantPublicIpAddresses(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetPublicIpAddresses(tenantData) ?? [];
        }

        /// <summary>
        /// Tenant-wide listing of network interfaces, with no per-resource filter.
        /// </summary>
        public AzureNetworkInterfaceItem[] GetTenantNetworkInterfaces(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetNetworkInterfaces(tenantData) ?? [];
        }

        /// <summary>
        /// Same plan check and null-to-empty fallback as the other network listings.
        /// </summary>
        public AzureApplicationGatewayItem[] GetTenantApplicationGateways(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetApplicationGateways(tenantData) ?? [];
        }

        /// <summary>
        /// Tenant-wide listing; an empty array does not distinguish a missing plan from no
        /// gateways.
        /// </summary>
        public AzureVpnGatewayItem[] GetTenantVpnGateways(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetVpnGateways(tenantData) ?? [];
        }

        /// <summary>
        /// Tenant-wide bastion host listing under the usual plan check.
        /// </summary>
        public AzureBastionHostItem[] GetTenantBastionHosts(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetBastionHosts(tenantData) ?? [];
        }

        /// <summary>
        /// Lists zones for the tenant; the record-set query below needs a zone's resource group and
        /// name.
        /// </summary>
        public AzureDnsZoneItem[] GetTenantDnsZones(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetDnsZones(tenantData) ?? [];
        }

        /// <summary>
        /// The resource group and zone name are forwarded without validation; the plan check still
        /// applies first.
        /// </summary>
        public AzureDnsRecordSetItem[] GetTenantDnsZoneRecordSets(int itemId, string resourceGroupName, string zoneName)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetDnsZoneRecordSets(tenantData, resourceGroupName, zoneName) ?? [];
        }

        /// <summary>
        /// Tenant-wide listing; per-machine extensions come from the next method.
        /// </summary>
        public AzureVirtualMachineItem[] GetTenantVirtualMachines(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetVirtualMachines(tenantData) ?? [];
        }

        /// <summary>
        /// The machine is named by resource group and vmName; a null provider result becomes an
        /// empty array.
        /// </summary>
        public AzureVmExtensionItem[] GetTenantVirtualMachineExtensions(int itemId, string resourceGroupName, string vmName)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetVirtualMachineExtensions(tenantData, resourceGroupName, vmName) ?? [];
        }

        /// <summary>
        /// Tenant-wide disk listing under the usual plan check.
        /// </summary>
        public AzureManagedDiskItem[] GetTenantManagedDisks(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetManagedDisks(tenantData) ?? [];
        }

        /// <summary>
        /// Tables are scoped to one workspace by resource group and workspace name.
        /// </summary>
        public AzureLogAnalyticsTableItem[] GetTenantLogAnalyticsWorkspaceTables(int itemId, string resourceGroupName, string workspaceName)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetLogAnalyticsWorkspaceTables(tenantData, resourceGroupName, workspaceName) ?? [];
        }

        /// <summary>
        /// Tenant-wide endpoint listing; the association query below is scoped by resource group.
        /// </summary>
        public AzureDataCollectionEndpointItem[] GetTenantDataCollectionEndpoints(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetDataCollectionEndpoints(tenantData) ?? [];
        }

        /// <summary>
        /// Forwards to GetDataCollectionRuleAssociationsRead with only the resource group; there is
        /// no resource name argument.
        /// </summary>
        public DataCollectionRuleAssociationModel[] GetTenantDataCollectionRuleAssociations(int itemId, string resourceGroupName)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetDataCollectionRuleAssociationsRead(tenantData, resourceGroupName) ?? [];
        }

        /// <summary>
        /// Lists vaults for the tenant; the two metadata queries below take one vault's resource
        /// group and name.
        /// </summary>
        public AzureKeyVaultItem[] GetTenantKeyVaults(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetKeyVaults(tenantData) ?? [];
        }

        /// <summary>
        /// Returns an empty array when there is no plan id or the provider returns null.
        /// </summary>
        public AzureKeyVaultObjectItem[] GetTenantKeyVaultSecretsMetadata(int itemId, string resourceGroupName, string vaultName)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetKeyVaultSecretsMetadata(tenantData, resourceGroupName, vaultName) ?? [];
        }

        /// <summary>
        /// Same vault scoping as the secrets query, routed to the keys provider method.
        /// </summary>
        public AzureKeyVaultObjectItem[] GetTenantKeyVaultKeysMetadata(int itemId, string resourceGroupName, string vaultName)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetKeyVaultKeysMetadata(tenantData, resourceGroupName, vaultName) ?? [];
        }

        /// <summary>
        /// Tenant-wide certificate listing with the same plan check and null-to-empty fallback.
        /// </summary>
        public AzureAppServiceCertificateItem[] GetTenantAppServiceCertificates(int itemId)
        {
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var tenantData, itemId);

            return tenantData.OrganizationAzureSettings?.AzurePlanId == null ?
                [] :
                microsoftOnlineServices.GetAppServiceCertificates(tenantData) ?? [];
        }
    }
}
