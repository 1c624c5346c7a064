using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Common;
using ServiceProviderItem = TalleRex.Providers.Base.Common.ServiceProviderItem;

namespace TalleRex.EnterpriseServer.Code.Packages
{
    /// <summary>
    /// Suspending, resuming, cancelling and deleting spaces: the status is stored, and the items on the services are
    /// switched off or on (or deleted) through each service's agent (ServiceProvider.ChangeServiceItemsState /
    /// DeleteServiceItems), a call a service.
    /// </summary>
    public partial class PackageController
    {
        public int ChangePackageStatus(int packageId, PackageStatus status, bool async)
        {
            return ChangePackageStatus(null, packageId, status, async);
        }

        public int ChangePackageStatus(string taskId, int packageId, PackageStatus status, bool async)
        {
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            PackageInfo package = GetPackage(packageId);
            if (package == null)
            {
                return _securityContext.CheckPackage(packageId, 0);
            }

            using (_taskManager.StartTask(taskId, PackageTaskSource, "CHANGE_STATUS", package.PackageName, 0, packageId))
            {
                _taskManager.WriteParameter("New status", status);

                // the space with the spaces under it
                var packages = new List<PackageInfo> { package };
                packages.AddRange(GetPackagePackages(packageId, true));
                return ChangePackagesStatus(packages, status, false, async);
            }
        }

        public int ChangePackagesStatus(List<PackageInfo> packages, PackageStatus status, bool changedByUserStatusChange, bool async)
        {
            var changed = new List<PackageInfo>();
            foreach (PackageInfo package in packages.Where(p => p.StatusId != (int)status))
            {
                package.StatusId = (int)status;
                WritePackage(package);
                changed.Add(package);
            }

            if (changed.Count == 0)
            {
                return 0;
            }

            if (async)
            {
                _backgroundController.Value.Start<IPackageController>(controller => controller.ChangePackagesServiceAsync(status, changed, changedByUserStatusChange));
            }
            else
            {
                ChangePackagesServiceAsync(status, changed, changedByUserStatusChange);
            }

            return 0;
        }

        public void ChangePackagesServiceAsync(PackageStatus status, List<PackageInfo> changedPackages, bool changedByUserStatusChange)
        {
            // an active space has its items on, any other status off
            bool enabled = status == PackageStatus.Active;

            using (_taskManager.StartTask(PackageTaskSource, "CHANGE_ITEMS_STATUS", string.Join(", ", changedPackages.Select(p => p.PackageName))))
            {
                _taskManager.WriteParameter("Enabled", enabled);
                _taskManager.WriteParameter("By user status change", changedByUserStatusChange);

                foreach (PackageInfo package in changedPackages)
                {
                    foreach (KeyValuePair<int, List<ServiceProviderItem>> serviceItems in OrderServiceItemsByServices(GetPackageItems(package.PackageId)))
                    {
                        try
                        {
                            GetServiceProvider(serviceItems.Key).ChangeServiceItemsState(ToAgentItems(serviceItems.Value), enabled);
                        }
                        catch (Exception ex)
                        {
                            // one service that fails does not stop the others
                            _taskManager.WriteError(ex, "Can't change the items of service {0} in space {1}", serviceItems.Key.ToString(), package.PackageName);
                        }
                    }
                }
            }
        }

        public int DeletePackage(int packageId, int[] organizationIdsForLeaveO365Users = null, bool deleteSpaceDirectory = false)
        {
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            PackageInfo package = GetPackage(packageId);
            if (package == null)
            {
                return _securityContext.CheckPackage(packageId, 0);
            }

            using (_taskManager.StartTask(PackageTaskSource, "DELETE", package.PackageName, 0, packageId, null))
            {
                RemovePackage(package, organizationIdsForLeaveO365Users, deleteSpaceDirectory);
            }

            return 0;
        }

        public int DeletePackageAll(int packageId, int[] organizationIdsForLeaveO365Users = null, bool deleteSpaceDirectory = true)
        {
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            PackageInfo package = GetPackage(packageId);
            if (package == null)
            {
                return _securityContext.CheckPackage(packageId, 0);
            }

            using (_taskManager.StartTask(PackageTaskSource, "DELETE_ALL", package.PackageName, 0, packageId, null))
            {
                // the spaces under it first, the deepest first, then the space itself
                List<PackageInfo> nested = GetPackagePackages(packageId, true);
                foreach (PackageInfo child in Enumerable.Reverse(nested))
                {
                    RemovePackage(child, organizationIdsForLeaveO365Users, deleteSpaceDirectory);
                }

                RemovePackage(package, organizationIdsForLeaveO365Users, deleteSpaceDirectory);
            }

            return 0;
        }

        /// <summary>
        /// The space's items go from their services (but for the organizations whose Office 365 users are to stay), its
        /// folder when asked, then its row.
        /// </summary>
        private void RemovePackage(PackageInfo package, int[] organizationIdsForLeaveO365Users, bool deleteSpaceDirectory)
        {
            var keep = new HashSet<int>(organizationIdsForLeaveO365Users ?? new int[0]);
            List<ServiceProviderItem> items = GetPackageItems(package.PackageId).Where(item => !keep.Contains(item.Id)).ToList();

            foreach (KeyValuePair<int, List<ServiceProviderItem>> serviceItems in OrderServiceItemsByServices(items))
            {
                try
                {
                    GetServiceProvider(serviceItems.Key).DeleteServiceItems(ToAgentItems(serviceItems.Value));
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, "Can't delete the items of service {0} in space {1}", serviceItems.Key.ToString(), package.PackageName);
                }
            }

            if (deleteSpaceDirectory)
            {
                _filesController.Value.DeleteDirectoryRecursive(package.PackageId, null, "\\", true);
            }

            _dataProvider.DeletePackage(ActorId, package.PackageId);
        }

        private ServiceProviderProxy GetServiceProvider(int serviceId)
        {
            return ServiceProviderHelper.Setup(new ServiceProviderProxy(), _apiEnviromentHelper, _serverController.Value, serviceId);
        }

        /// <summary>
        /// The items as the agent's ServiceProvider service takes them.
        /// </summary>
        private static TalleRex.Providers.SoapServiceProviderItem[] ToAgentItems(IEnumerable<ServiceProviderItem> items)
        {
            return items.Select(item => new TalleRex.Providers.SoapServiceProviderItem
            {
                Id = item.Id,
                Name = item.Name,
                PackageId = item.PackageId,
                ServiceId = item.ServiceId,
                CreatedDate = item.CreatedDate
            }).ToArray();
        }
    }
}
