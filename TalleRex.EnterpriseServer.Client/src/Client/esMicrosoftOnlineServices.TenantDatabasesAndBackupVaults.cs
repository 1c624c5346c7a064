/*
 * Exposes tenant-scoped queries for databases, SQL, activity logs, Recovery Services and Data
 * Protection by posting to endpoints under the esMicrosoftOnlineServices path. Every method builds
 * its URI with EnviromentHelper.GetUri and posts either the bare itemId or an anonymous object of
 * its parameters through SendPostRequestAsync. The reply is a result carrying IsSuccess, Data and
 * GetException. Synchronous methods wrap that same request in AsyncHelpers.RunSync, while the
 * Async methods await it directly, and within each pair the path and body match. The methods here
 * keep no state of their own, so they can be called in any order.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Databases;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Sql;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ActivityLog;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DataProtection;
using TalleRex.Providers.Base.MicrosoftOnlineServices.RecoveryServices;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : ServiceProxy
    {
        #region Databases

        /// <summary>
        /// Returns the MySQL flexible servers for the tenant item given by itemId. The integer
        /// itself is the whole request body, not a member of an object.
        /// </summary>
        public AzureMySqlServerItem[] GetTenantMySqlFlexibleServers(int itemId)
        {
            // RunSync is handed a lambda rather than a running task, so the request starts when
            // the helper invokes the delegate. The caller receives the completed result without
            // awaiting.
            var result = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<AzureMySqlServerItem[], object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantMySqlFlexibleServers"), itemId));
            // An unsuccessful result is turned into the exception it carries. This method either
            // throws or returns Data, and never hands back Data from a failed call.
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Async twin of the method above, with the same path and the same bare itemId body. It is
        /// awaited instead of wrapped, so the two must be changed together to stay equivalent.
        /// </summary>
        public async System.Threading.Tasks.Task<AzureMySqlServerItem[]> GetTenantMySqlFlexibleServersAsync(int itemId)
        {
            // Awaiting here means the success check below runs only once the response has arrived.
            var result = await this.SendPostRequestAsync<AzureMySqlServerItem[], object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantMySqlFlexibleServers"), itemId);
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Lists firewall rules of one MySQL flexible server. resourceGroupName and serverName
        /// select the server within the tenant item and are passed on with no null or empty check
        /// here.
        /// </summary>
        public AzureDbFirewallRuleItem[] GetTenantMySqlFlexibleServerFirewallRules(int itemId, string resourceGroupName, string serverName)
        {
            // The anonymous object's member names are inferred from the parameter names itemId,
            // resourceGroupName and serverName. Renaming a parameter therefore also renames the
            // member the request body is built from.
            var result = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<AzureDbFirewallRuleItem[], object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantMySqlFlexibleServerFirewallRules"),
                    new { itemId, resourceGroupName, serverName }));
            // For example, if the service reports failure for itemId 5, the exception from
            // GetException propagates to the caller and no rule array is returned.
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Async form of the MySQL firewall-rule query, sending the same three-member body to the
        /// same path.
        /// </summary>
        public async System.Threading.Tasks.Task<AzureDbFirewallRuleItem[]> GetTenantMySqlFlexibleServerFirewallRulesAsync(int itemId, string resourceGroupName, string serverName)
        {
            var result = await this.SendPostRequestAsync<AzureDbFirewallRuleItem[], object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantMySqlFlexibleServerFirewallRules"),
                new { itemId, resourceGroupName, serverName });
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// PostgreSQL counterpart of the MySQL server listing, differing only in endpoint path and
        /// element type. Like it, it sends itemId as the bare body.
        /// </summary>
        public AzurePostgreSqlServerItem[] GetTenantPostgreSqlFlexibleServers(int itemId)
        {
            var result = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<AzurePostgreSqlServerItem[], object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantPostgreSqlFlexibleServers"), itemId));
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaited form of the PostgreSQL server listing, using the same path and bare itemId body.
        /// </summary>
        public async System.Threading.Tasks.Task<AzurePostgreSqlServerItem[]> GetTenantPostgreSqlFlexibleServersAsync(int itemId)
        {
            var result = await this.SendPostRequestAsync<AzurePostgreSqlServerItem[], object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantPostgreSqlFlexibleServers"), itemId);
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Uses the same three-member body shape as the MySQL rule query but is routed to the
        /// PostgreSQL rules endpoint. Both return AzureDbFirewallRuleItem arrays, so callers can
        /// handle the results the same way.
        /// </summary>
        public AzureDbFirewallRuleItem[] GetTenantPostgreSqlFlexibleServerFirewallRules(int itemId, string resourceGroupName, string serverName)
        {
            var result = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<AzureDbFirewallRuleItem[], object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantPostgreSqlFlexibleServerFirewallRules"),
                    new { itemId, resourceGroupName, serverName }));
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Async form of the PostgreSQL firewall-rule query, with the same path and body.
        /// </summary>
        public async System.Threading.Tasks.Task<AzureDbFirewallRuleItem[]> GetTenantPostgreSqlFlexibleServerFirewallRulesAsync(int itemId, string resourceGroupName, string serverName)
        {
            var result = await this.SendPostRequestAsync<AzureDbFirewallRuleItem[], object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantPostgreSqlFlexibleServerFirewallRules"),
                new { itemId, resourceGroupName, serverName });
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Lists Cosmos DB accounts scoped only by itemId, using the same bare-integer body as the
        /// other single-argument methods.
        /// </summary>
        public AzureCosmosDbAccountItem[] GetTenantCosmosDbAccounts(int itemId)
        {
            var result = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<AzureCosmosDbAccountItem[], object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantCosmosDbAccounts"), itemId));
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaited twin of the Cosmos DB account listing.
        /// </summary>
        public async System.Threading.Tasks.Task<AzureCosmosDbAccountItem[]> GetTenantCosmosDbAccountsAsync(int itemId)
        {
            var result = await this.SendPostRequestAsync<AzureCosmosDbAccountItem[], object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantCosmosDbAccounts"), itemId);
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        #endregion

        #region Sql

        /// <summary>
        /// Returns AzureSqlDatabaseSecurityItem entries for one SQL server, identified by resource
        /// group and server name inside the tenant item.
        /// </summary>
        public AzureSqlDatabaseSecurityItem[] GetTenantSqlDatabaseSecurity(int itemId, string resourceGroupName, string serverName)
        {
            var result = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<AzureSqlDatabaseSecurityItem[], object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSqlDatabaseSecurity"),
                    new { itemId, resourceGroupName, serverName }));
            if (result.IsSuccess == false)
                throw result.GetException();
            // Data is returned exactly as the result holds it, with no filtering or copying in
            // this method.
            return result.Data;
        }

        /// <summary>
        /// Async form of the SQL security query, with the same path and three-member body.
        /// </summary>
        public async System.Threading.Tasks.Task<AzureSqlDatabaseSecurityItem[]> GetTenantSqlDatabaseSecurityAsync(int itemId, string resourceGroupName, string serverName)
        {
            var result = await this.SendPostRequestAsync<AzureSqlDatabaseSecurityItem[], object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSqlDatabaseSecurity"),
                new { itemId, resourceGroupName, serverName });
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Fetches backup policies for one SQL server, using the same itemId, resourceGroupName and
        /// serverName body as the security query but a different endpoint and element type.
        /// </summary>
        public AzureSqlDatabaseBackupPolicy[] GetTenantSqlDatabaseBackupPolicies(int itemId, string resourceGroupName, string serverName)
        {
            var result = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<AzureSqlDatabaseBackupPolicy[], object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSqlDatabaseBackupPolicies"),
                    new { itemId, resourceGroupName, serverName }));
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaited twin of the backup-policy query.
        /// </summary>
        public async System.Threading.Tasks.Task<AzureSqlDatabaseBackupPolicy[]> GetTenantSqlDatabaseBackupPoliciesAsync(int itemId, string resourceGroupName, string serverName)
        {
            var result = await this.SendPostRequestAsync<AzureSqlDatabaseBackupPolicy[], object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSqlDatabaseBackupPolicies"),
                new { itemId, resourceGroupName, serverName });
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Unlike its neighbours, this returns a single AzureSqlServerAuditingSettings object
        /// rather than an array. The request's type argument and the return type must stay in step
        /// if either changes.
        /// </summary>
        public AzureSqlServerAuditingSettings GetTenantSqlServerAuditingSettings(int itemId, string resourceGroupName, string serverName)
        {
            var result = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<AzureSqlServerAuditingSettings, object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSqlServerAuditingSettings"),
                    new { itemId, resourceGroupName, serverName }));
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Async form of the auditing-settings query, also typed to a single object.
        /// </summary>
        public async System.Threading.Tasks.Task<AzureSqlServerAuditingSettings> GetTenantSqlServerAuditingSettingsAsync(int itemId, string resourceGroupName, string serverName)
        {
            var result = await this.SendPostRequestAsync<AzureSqlServerAuditingSettings, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSqlServerAuditingSettings"),
                new { itemId, resourceGroupName, serverName });
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Fetches activity-log events for the tenant item between fromUtc and toUtc. Both DateTime
        /// values go into the body unchanged, with no Kind conversion and no check that fromUtc
        /// precedes toUtc, so the endpoint receives whatever the caller supplies.
        /// </summary>
        public AzureActivityLogEvent[] GetTenantActivityLog(int itemId, System.DateTime fromUtc, System.DateTime toUtc)
        {
            // The body carries the members itemId, fromUtc and toUtc. A six-hour window is sent as
            // two DateTime members six hours apart, and no duration is computed here.
            var result = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<AzureActivityLogEvent[], object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantActivityLog"),
                    new { itemId, fromUtc, toUtc }));
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaited twin of the activity-log query, sending the same time window unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task<AzureActivityLogEvent[]> GetTenantActivityLogAsync(int itemId, System.DateTime fromUtc, System.DateTime toUtc)
        {
            var result = await this.SendPostRequestAsync<AzureActivityLogEvent[], object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantActivityLog"),
                new { itemId, fromUtc, toUtc });
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        #endregion

        #region RecoveryServices

        /// <summary>
        /// Lists Recovery Services vaults for the tenant item by itemId alone. The two methods
        /// after it address a single vault by resourceGroupName and vaultName instead.
        /// </summary>
        public AzureRecoveryServicesVaultItem[] GetTenantRecoveryServicesVaults(int itemId)
        {
            var result = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<AzureRecoveryServicesVaultItem[], object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantRecoveryServicesVaults"), itemId));
            if (result.IsSuccess == false)
                throw result.GetException();
            // Reached only when IsSuccess is true, so the returned vault array always comes from a
            // successful result.
            return result.Data;
        }

        /// <summary>
        /// Async form of the vault listing, with the same path and bare body.
        /// </summary>
        public async System.Threading.Tasks.Task<AzureRecoveryServicesVaultItem[]> GetTenantRecoveryServicesVaultsAsync(int itemId)
        {
            var result = await this.SendPostRequestAsync<AzureRecoveryServicesVaultItem[], object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantRecoveryServicesVaults"), itemId);
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Returns the backup configuration of one vault as a single object. The body uses a
        /// vaultName member where the SQL methods use serverName, so the member names differ even
        /// though the shape matches.
        /// </summary>
        public AzureRecoveryServicesVaultConfig GetTenantRecoveryServicesVaultBackupConfig(int itemId, string resourceGroupName, string vaultName)
        {
            var result = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<AzureRecoveryServicesVaultConfig, object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantRecoveryServicesVaultBackupConfig"),
                    new { itemId, resourceGroupName, vaultName }));
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaited twin of the vault configuration query.
        /// </summary>
        public async System.Threading.Tasks.Task<AzureRecoveryServicesVaultConfig> GetTenantRecoveryServicesVaultBackupConfigAsync(int itemId, string resourceGroupName, string vaultName)
        {
            var result = await this.SendPostRequestAsync<AzureRecoveryServicesVaultConfig, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantRecoveryServicesVaultBackupConfig"),
                new { itemId, resourceGroupName, vaultName });
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Fetches backup jobs for one vault, sent with the same itemId, resourceGroupName and
        /// vaultName body as the configuration query but returning an array of AzureBackupJobItem.
        /// </summary>
        public AzureBackupJobItem[] GetTenantRecoveryServicesBackupJobs(int itemId, string resourceGroupName, string vaultName)
        {
            var result = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<AzureBackupJobItem[], object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantRecoveryServicesBackupJobs"),
                    new { itemId, resourceGroupName, vaultName }));
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Async form of the backup-job query, with the same path and three-member body.
        /// </summary>
        public async System.Threading.Tasks.Task<AzureBackupJobItem[]> GetTenantRecoveryServicesBackupJobsAsync(int itemId, string resourceGroupName, string vaultName)
        {
            var result = await this.SendPostRequestAsync<AzureBackupJobItem[], object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantRecoveryServicesBackupJobs"),
                new { itemId, resourceGroupName, vaultName });
            if (result.IsSuccess == false)
                throw result.GetException();
            return result.Data;
        }

        #endregion

        #region DataProtection

        /// <summary>
        /// Lists Data Protection backup vaults for the tenant item, posting itemId as the bare body
        /// through RunSync.
        /// </summary>
        public AzureBackupVaultItem[] GetTenantBackupVaults(int itemId)
        {
            var result = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<AzureBackupVaultItem[], object>(
                    EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantBackupVaults"), itemId));
            if (result.IsSuccess == false)
                throw result.GetException();
            // As elsewhere, this line is reached only after the success check, so an unsuccessful
            // result always surfaces as an exception rather than a returned array.
            return result.Data;
        }

        #endregion
    }
}
