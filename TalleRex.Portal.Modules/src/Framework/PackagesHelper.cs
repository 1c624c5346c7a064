using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Caching;
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.Portal
{
    /// <summary>
    /// The hosting space's context (its resource groups and quotas), package and organization statistics, asked
    /// of the enterprise server once a request (the "Long" context for some minutes, for pages that read it on
    /// every postback). The instance form serves the spaces table with the selected user's own spaces.
    /// </summary>
    public partial class PackagesHelper
    {
        private const string ItemKey = "TalleRex.Portal.PackagesHelper:";
        private static readonly TimeSpan LongCacheTime = TimeSpan.FromMinutes(5);

        public static PackageContext GetCachedPackageContext(int packageId)
        {
            return GetPerRequest("ctx:" + packageId, () => LoadPackageContext(packageId));
        }

        public static PackageContext GetLongCachedPackageContext(int packageId)
        {
            var key = ItemKey + "ctx:" + PanelSecurity.LoggedUserId + ":" + packageId;
            var context = HttpRuntime.Cache[key] as PackageContext;
            if (context == null)
            {
                context = GetCachedPackageContext(packageId);
                if (context != null)
                    HttpRuntime.Cache.Insert(key, context, null, DateTime.UtcNow.Add(LongCacheTime), Cache.NoSlidingExpiration);
            }
            return context;
        }

        public static PackageInfo GetCachedPackage(int packageId)
        {
            return GetPerRequest("pkg:" + packageId, () => ES.Services.Packages.GetPackage(packageId));
        }

        public static OrganizationStatistics GetCachedOrgStatistics(int itemId)
        {
            return GetPerRequest("org:" + itemId, () => ES.Services.Organizations.GetOrganizationStatisticsByOrganization(itemId));
        }

        /// <summary>
        /// A quota is enabled when the space's plan holds it with a value other than 0 (-1 is unlimited).
        /// </summary>
        public static bool IsQuotaEnabled(int packageId, string quotaName)
        {
            var quota = GetQuota(packageId, quotaName);
            return quota != null && quota.QuotaAllocatedValue != 0;
        }

        /// <summary>
        /// A quota allows one more item when it is enabled and not used up.
        /// </summary>
        public static bool IsQuotaAllowed(int packageId, string quotaName)
        {
            var quota = GetQuota(packageId, quotaName);
            return quota != null && quota.QuotaAllocatedValue != 0 && !quota.QuotaExhausted;
        }

        public static bool CheckGroupQuotaEnabled(int packageId, string groupName, string quotaName)
        {
            var context = GetCachedPackageContext(packageId);
            if (context == null || (!String.IsNullOrEmpty(groupName) && !context.Groups.ContainsKey(groupName)))
                return false;
            return IsQuotaEnabled(packageId, quotaName);
        }

        private static QuotaValueInfo GetQuota(int packageId, string quotaName)
        {
            var context = GetCachedPackageContext(packageId);
            QuotaValueInfo quota;
            return context != null && context.Quotas.TryGetValue(quotaName, out quota) ? quota : null;
        }

        // The service fills only the arrays; the lookup dictionaries are built from them here.
        private static PackageContext LoadPackageContext(int packageId)
        {
            var context = ES.Services.Packages.GetPackageContext(packageId);
            if (context == null) return new PackageContext();
            if (context.GroupsArray != null)
                foreach (var group in context.GroupsArray) context.Groups[group.GroupName] = group;
            if (context.QuotasArray != null)
                foreach (var quota in context.QuotasArray) context.Quotas[quota.QuotaName] = quota;
            return context;
        }

        private static T GetPerRequest<T>(string key, Func<T> load) where T : class
        {
            return PortalUtils.GetPerRequest(ItemKey + key, load);
        }

        /// <summary>What the space uses of the quota with that id (its QuotaUsedValue in the cached package context; 0 when the space has no such quota).</summary>
        public static long GetCachedPackageQuotaUsage(int packageId, int quotaId)
        {
            var context = GetCachedPackageContext(packageId);
            var quota = System.Linq.Enumerable.FirstOrDefault(context?.Quotas?.Values ?? new Dictionary<string, QuotaValueInfo>().Values, q => q.QuotaId == quotaId);
            return quota?.QuotaUsedValue ?? 0;
        }
    }
}
