/*
 * Answers whether a package context holds a quota group, or a quota that has a positive
 * allocation, by dictionary lookup.
 */
using TalleRex.EnterpriseServer.Base.Packages;

namespace TalleRex.EnterpriseServer.Code.Extensions
{
    public static class PackageContextExtensions
    {
        public static bool HasQuotaGroup(this PackageContext context, string groupName)
        {
            return context.Groups.ContainsKey(groupName);
        }

        public static bool HasQuota(this PackageContext context, string quotaName)
        {
            // A quota that is present but has an allocated value of 0 or below counts as absent.
            return context.Quotas.ContainsKey(quotaName) && context.Quotas[quotaName].QuotaAllocatedValue > 0;
        }
    }
}
