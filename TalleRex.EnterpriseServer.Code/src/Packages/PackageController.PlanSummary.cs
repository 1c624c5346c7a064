using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Packages
{
    /// <summary>
    /// A space's plan in short, and a plan quota's usage across its spaces.
    /// </summary>
    public partial class PackageController
    {
        // GetPackage, GetHostingPlan and GetPackageAddons: the space, its plan's name and its add-ons; null
        // when the space is not found.
        public PackagePlanSummary GetPackagePlanSummary(int packageId)
        {
            PackageInfo package = GetPackage(packageId);
            if (package == null)
            {
                return null;
            }

            HostingPlanInfo plan = GetHostingPlan(package.PlanId);
            return new PackagePlanSummary
            {
                PackageId = package.PackageId,
                PackageName = package.PackageName,
                PlanId = package.PlanId,
                PlanName = plan?.PlanName,
                Addons = ObjectUtils.CreateListFromDataSet<PackageAddonInfo>(GetPackageAddons(packageId)).ToArray()
            };
        }

        // GetPackageQuotaUsage for each Packages row of the plan (PlanID).
        public HostingPlanQuotaUsage[] GetPlanQuotaUsage(int planId, int quotaId)
        {
            List<PackagesEntity> packages;
            using (EnterpriseServerContext db = _dbContextFactory.Create())
            {
                packages = db.Packages.AsNoTracking().Where(p => p.PlanID == planId).OrderBy(p => p.PackageID).ToList();
            }

            return packages.Select(p => new HostingPlanQuotaUsage
            {
                PackageId = p.PackageID,
                PackageName = p.PackageName,
                UserId = p.UserID,
                QuotaUsage = GetPackageQuotaUsage(p.PackageID, quotaId)
            }).ToArray();
        }
    }
}
