/*
 * Holds four entity references side by side as one result object; nothing here sets or checks
 * them, so any may be null.
 */
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Packages
{
    class HostingPlanQuotaQueryResult
    {
        public QuotasEntity Quotas { get; set; }
        public ResourceGroupsEntity ResourceGroups { get; set; }
        public HostingPlanQuotasEntity HostingPlanQuotas { get; set; }
        public O365OffersEntity O365Offers { get; set; }
    }
}
