using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;

namespace TalleRex.EnterpriseServer.Code.Packages
{
    /// <summary>
    /// Creating and changing spaces.
    /// </summary>
    public partial class PackageController
    {
        public PackageResult AddPackage(int userId, int planId, string packageName, string packageComments, int statusId, DateTime purchaseDate,
            bool sendLetter)
        {
            return AddPackageCore(userId, planId, packageName, packageComments, statusId, purchaseDate, sendLetter, false);
        }

        public PackageResult AddPackage(int userId, int planId, string packageName, string packageComments, int statusId, DateTime purchaseDate,
            bool sendLetter, bool signup)
        {
            return AddPackageCore(userId, planId, packageName, packageComments, statusId, purchaseDate, sendLetter, signup);
        }

        public PackageResult UpdatePackage(PackageInfo package, bool logging = true)
        {
            var result = new PackageResult();

            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                result.Result = accountCheck;
                return result;
            }

            if (logging)
            {
                using (_taskManager.StartTask(PackageTaskSource, "UPDATE", package.PackageName, 0, package.PackageId, null))
                {
                    WritePackage(package);
                }
            }
            else
            {
                WritePackage(package);
            }

            result.Result = package.PackageId;
            return result;
        }

        public bool SetDefaultTopPackage(int userId, int packageId)
        {
            // one space of the user is the default one
            List<PackageInfo> packages = GetMyPackages(userId);
            if (packages.All(p => p.PackageId != packageId))
            {
                return false;
            }

            foreach (PackageInfo package in packages.Where(p => p.DefaultTopPackage != (p.PackageId == packageId)))
            {
                package.DefaultTopPackage = package.PackageId == packageId;
                WritePackage(package);
            }

            return true;
        }

        public QuotaValueInfo GetPackageQuota(int packageId, string quotaName)
        {
            // the licence's plan is brought up to date first, so licence-bound quotas read their current values
            _licensingHelper.Value.RefreshLicense();
            return GetPackageQuotaWithoutRefreshLicense(packageId, quotaName);
        }

        public int SwitchPackageService(int packageId, int serviceId, string resourceGroupName)
        {
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            int packageCheck = _securityContext.CheckPackage(packageId, 0);
            if (packageCheck < 0)
            {
                return packageCheck;
            }

            // the space's items of the group follow it onto the new service
            int oldServiceId = GetPackageServiceId(packageId, resourceGroupName);
            if (oldServiceId == serviceId)
            {
                return 0;
            }

            foreach (var item in CreateServiceItemsList(_dataProvider.GetServiceItems(ActorId, packageId, resourceGroupName, null, false), 0)
                .Where(item => item.ServiceId == oldServiceId))
            {
                _dataProvider.UpdateServiceItemServiceId(item.Id, packageId, serviceId);
            }

            _dataProvider.SwitchPackageServiceId(packageId, oldServiceId, serviceId);
            return 0;
        }

        private PackageResult AddPackageCore(int userId, int planId, string packageName, string packageComments, int statusId, DateTime purchaseDate,
            bool sendLetter, bool signup)
        {
            var result = new PackageResult();

            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                result.Result = accountCheck;
                return result;
            }

            // the procedure adds nothing (and answers the quotas the parent would exceed) when the space does not fit
            _dataProvider.AddPackage(ActorId, out int packageId, userId, planId, packageName, packageComments, statusId, purchaseDate);
            result.Result = packageId;
            if (packageId <= 0)
            {
                return result;
            }

            // the services of the plan's server go to the new space
            _dataProvider.DistributePackageServices(ActorId, packageId);

            if (sendLetter)
            {
                SendPackageSummaryLetter(packageId, signup);
            }

            return result;
        }

        /// <summary>
        /// The space's row as it stands in package (its quotas stay as they are stored).
        /// </summary>
        private void WritePackage(PackageInfo package)
        {
            _dataProvider.UpdatePackage(ActorId, package.PackageId, package.PlanId, package.PackageName, package.PackageComments, package.StatusId,
                package.PurchaseDate, package.OverrideQuotas, null, package.DefaultTopPackage);
        }
    }
}
