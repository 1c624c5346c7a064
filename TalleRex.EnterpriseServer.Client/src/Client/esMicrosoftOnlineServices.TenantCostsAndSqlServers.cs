/*
 * Exposes tenant and partner Azure queries (storage, advisor, cost, metrics, reservations, SQL
 * servers and Defender) as HTTP POST calls made through the ServiceProxy base. Each method builds
 * its endpoint URI from a fixed "esMicrosoftOnlineServices/..." path with EnviromentHelper.GetUri
 * and sends its arguments as the request payload. It then unwraps the response: a failed result is
 * raised as the exception that GetException returns, and a successful one yields Data. Most
 * operations come in pairs, where the Async form awaits the request and the plain form runs the
 * same request through AsyncHelpers.RunSync. These methods store nothing between calls and share
 * only the base class's request and URI helpers.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureStorageAccounts;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureCost;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Sql;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderForCloud;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>
        /// Reads the data-protection settings of one storage account, identified by resource group
        /// and account name, within the tenant selected by itemId.
        /// </summary>
        public async Task<AzureStorageDataProtection> GetTenantStorageDataProtectionAsync(int itemId, string resourceGroupName, string accountName)
        {
            // The anonymous object's member names come from the parameter names, so renaming a
            // parameter here also renames the key the server receives.
            var res = await base.SendPostRequestAsync<AzureStorageDataProtection>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantStorageDataProtection"), new { itemId, resourceGroupName, accountName });
            // Checking IsSuccess before touching Data means a failed call surfaces as an exception
            // instead of a silently returned default value.
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        /// <summary>
        /// Synchronous counterpart of GetTenantAdvisorRecommendationsAsync; category is forwarded
        /// unchanged, and no filtering happens in this client.
        /// </summary>
        public AzureAdvisorRecommendationItem[] GetTenantAdvisorRecommendations(int itemId, string category)
        {
            // RunSync wraps the same async request used by the Async overload, so the calling
            // thread gets the finished result rather than a Task.
            var res = AsyncHelpers.RunSync(() => base.SendPostRequestAsync<AzureAdvisorRecommendationItem[]>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAdvisorRecommendations"), new { itemId, category }));
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        /// <summary>
        /// Uses the same endpoint path as the synchronous overload; if one path string changes, the
        /// other must change with it or the pair will reach different server actions.
        /// </summary>
        public async Task<AzureAdvisorRecommendationItem[]> GetTenantAdvisorRecommendationsAsync(int itemId, string category)
        {
            var res = await base.SendPostRequestAsync<AzureAdvisorRecommendationItem[]>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAdvisorRecommendations"), new { itemId, category });
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        /// <summary>
        /// Queries tenant Azure costs for the from–to range. Grouping is set by groupDimension and
        /// groupTagKey, daily switches the time granularity, and amortized selects the cost view.
        /// No check that from precedes to is made on this side.
        /// </summary>
        public AzureCostQueryResult GetTenantAzureCosts(int itemId, DateTime from, DateTime to, string groupDimension, string groupTagKey, bool daily, bool amortized)
        {
            // All seven arguments, including both flags, go into one anonymous payload, so callers
            // must pass every option even when they leave grouping unused.
            var res = AsyncHelpers.RunSync(() => base.SendPostRequestAsync<AzureCostQueryResult>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAzureCosts"), new { itemId, from, to, groupDimension, groupTagKey, daily, amortized }));
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        /// <summary>
        /// Async form of GetTenantAzureCosts with an identical payload shape; the DateTime values
        /// are passed through unconverted.
        /// </summary>
        public async Task<AzureCostQueryResult> GetTenantAzureCostsAsync(int itemId, DateTime from, DateTime to, string groupDimension, string groupTagKey, bool daily, bool amortized)
        {
            var res = await base.SendPostRequestAsync<AzureCostQueryResult>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAzureCosts"), new { itemId, from, to, groupDimension, groupTagKey, daily, amortized });
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        /// <summary>
        /// Fetches metric values for a single resource. metricNames, aggregation, interval, filter
        /// and orderBy are sent as plain strings, and top is passed through as given, with no
        /// bounds check here.
        /// </summary>
        public AzureMetricQueryResult GetTenantAzureResourceMetrics(int itemId, string resourceId, string metricNames, string aggregation, DateTime from, DateTime to, string interval, string filter, int top, string orderBy)
        {
            // The payload carries ten members whose names must match what the server action
            // expects, so their spelling matters as much as their values.
            var res = AsyncHelpers.RunSync(() => base.SendPostRequestAsync<AzureMetricQueryResult>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAzureResourceMetrics"), new { itemId, resourceId, metricNames, aggregation, from, to, interval, filter, top, orderBy }));
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        /// <summary>
        /// Async variant of the resource-metrics query; its behaviour on failure matches the
        /// synchronous form.
        /// </summary>
        public async Task<AzureMetricQueryResult> GetTenantAzureResourceMetricsAsync(int itemId, string resourceId, string metricNames, string aggregation, DateTime from, DateTime to, string interval, string filter, int top, string orderBy)
        {
            var res = await base.SendPostRequestAsync<AzureMetricQueryResult>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAzureResourceMetrics"), new { itemId, resourceId, metricNames, aggregation, from, to, interval, filter, top, orderBy });
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        /// <summary>
        /// Returns the storage-tier usage of one storage account, addressed in the same way as the
        /// data-protection query.
        /// </summary>
        public AzureStorageTierUsage GetTenantStorageTierUsage(int itemId, string resourceGroupName, string accountName)
        {
            var res = AsyncHelpers.RunSync(() => base.SendPostRequestAsync<AzureStorageTierUsage>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantStorageTierUsage"), new { itemId, resourceGroupName, accountName }));
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        public async Task<AzureStorageTierUsage> GetTenantStorageTierUsageAsync(int itemId, string resourceGroupName, string accountName)
        {
            var res = await base.SendPostRequestAsync<AzureStorageTierUsage>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantStorageTierUsage"), new { itemId, resourceGroupName, accountName });
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        /// <summary>
        /// lookBackPeriod is forwarded as a string, and any validation of its format is left to the
        /// server.
        /// </summary>
        public AzureReservationRecommendationItem[] GetTenantReservationRecommendations(int itemId, string lookBackPeriod)
        {
            var res = AsyncHelpers.RunSync(() => base.SendPostRequestAsync<AzureReservationRecommendationItem[]>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantReservationRecommendations"), new { itemId, lookBackPeriod }));
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        public async Task<AzureReservationRecommendationItem[]> GetTenantReservationRecommendationsAsync(int itemId, string lookBackPeriod)
        {
            var res = await base.SendPostRequestAsync<AzureReservationRecommendationItem[]>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantReservationRecommendations"), new { itemId, lookBackPeriod });
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        /// <summary>
        /// Lists reservations for the partner context chosen by itemId.
        /// </summary>
        public AzureReservationItem[] GetPartnerReservations(int itemId)
        {
            // Here the payload is the bare integer itself rather than an object with an itemId
            // member, unlike the multi-argument calls, so the two request shapes are not
            // interchangeable.
            var res = AsyncHelpers.RunSync(() => base.SendPostRequestAsync<AzureReservationItem[]>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPartnerReservations"), itemId));
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        public async Task<AzureReservationItem[]> GetPartnerReservationsAsync(int itemId)
        {
            var res = await base.SendPostRequestAsync<AzureReservationItem[]>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPartnerReservations"), itemId);
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        /// <summary>
        /// Reports how well one reservation is used over from–to. It is identified by both
        /// reservationOrderId and reservationId, and daily selects the per-day granularity.
        /// </summary>
        public AzureReservationUtilizationItem[] GetPartnerReservationUtilization(int itemId, string reservationOrderId, string reservationId, bool daily, DateTime from, DateTime to)
        {
            // Both identifiers travel together in one payload because the reservation is addressed
            // by the pair, not by reservationId alone.
            var res = AsyncHelpers.RunSync(() => base.SendPostRequestAsync<AzureReservationUtilizationItem[]>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPartnerReservationUtilization"), new { itemId, reservationOrderId, reservationId, daily, from, to }));
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        public async Task<AzureReservationUtilizationItem[]> GetPartnerReservationUtilizationAsync(int itemId, string reservationOrderId, string reservationId, bool daily, DateTime from, DateTime to)
        {
            var res = await base.SendPostRequestAsync<AzureReservationUtilizationItem[]>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPartnerReservationUtilization"), new { itemId, reservationOrderId, reservationId, daily, from, to });
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        /// <summary>
        /// Lists the tenant's Azure SQL servers. The resource group and server name in each result
        /// are what GetTenantSqlServerFirewallRules expects as its input.
        /// </summary>
        public AzureSqlServerItem[] GetTenantSqlServers(int itemId)
        {
            var res = AsyncHelpers.RunSync(() => base.SendPostRequestAsync<AzureSqlServerItem[]>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSqlServers"), itemId));
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        public async Task<AzureSqlServerItem[]> GetTenantSqlServersAsync(int itemId)
        {
            var res = await base.SendPostRequestAsync<AzureSqlServerItem[]>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSqlServers"), itemId);
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        /// <summary>
        /// Fetches the firewall rules of one SQL server. Callers normally take resourceGroupName
        /// and serverName from an item returned by GetTenantSqlServers.
        /// </summary>
        public AzureSqlFirewallRuleItem[] GetTenantSqlServerFirewallRules(int itemId, string resourceGroupName, string serverName)
        {
            var res = AsyncHelpers.RunSync(() => base.SendPostRequestAsync<AzureSqlFirewallRuleItem[]>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSqlServerFirewallRules"), new { itemId, resourceGroupName, serverName }));
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        public async Task<AzureSqlFirewallRuleItem[]> GetTenantSqlServerFirewallRulesAsync(int itemId, string resourceGroupName, string serverName)
        {
            var res = await base.SendPostRequestAsync<AzureSqlFirewallRuleItem[]>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSqlServerFirewallRules"), new { itemId, resourceGroupName, serverName });
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        /// <summary>
        /// Returns the tenant's Defender plans, sending only the integer itemId as the payload.
        /// </summary>
        public AzureDefenderPlanItem[] GetTenantDefenderPlans(int itemId)
        {
            var res = AsyncHelpers.RunSync(() => base.SendPostRequestAsync<AzureDefenderPlanItem[]>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantDefenderPlans"), itemId));
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        public async Task<AzureDefenderPlanItem[]> GetTenantDefenderPlansAsync(int itemId)
        {
            var res = await base.SendPostRequestAsync<AzureDefenderPlanItem[]>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantDefenderPlans"), itemId);
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        /// <summary>
        /// Retrieves a single secure-score object rather than an array, so the response is
        /// deserialized into one AzureDefenderSecureScore.
        /// </summary>
        public AzureDefenderSecureScore GetTenantDefenderSecureScore(int itemId)
        {
            var res = AsyncHelpers.RunSync(() => base.SendPostRequestAsync<AzureDefenderSecureScore>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantDefenderSecureScore"), itemId));
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        public async Task<AzureDefenderSecureScore> GetTenantDefenderSecureScoreAsync(int itemId)
        {
            var res = await base.SendPostRequestAsync<AzureDefenderSecureScore>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantDefenderSecureScore"), itemId);
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        /// <summary>
        /// Lists the Defender security contacts configured for the tenant chosen by itemId.
        /// </summary>
        public AzureDefenderSecurityContactItem[] GetTenantDefenderSecurityContacts(int itemId)
        {
            var res = AsyncHelpers.RunSync(() => base.SendPostRequestAsync<AzureDefenderSecurityContactItem[]>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantDefenderSecurityContacts"), itemId));
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }

        public async Task<AzureDefenderSecurityContactItem[]> GetTenantDefenderSecurityContactsAsync(int itemId)
        {
            // Like every other method here, it throws on an unsuccessful result instead of
            // returning null, so callers handle failures with exception handling.
            var res = await base.SendPostRequestAsync<AzureDefenderSecurityContactItem[]>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantDefenderSecurityContacts"), itemId);
            if (!res.IsSuccess) throw res.GetException();
            return res.Data;
        }
    }
}
