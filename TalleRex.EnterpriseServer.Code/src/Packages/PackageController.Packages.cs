using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer.Code.Packages
{
    /// <summary>
    /// Reading spaces: lists, searches, a space with its groups and quotas (its context), owners, services.
    /// </summary>
    public partial class PackageController
    {
        // Microsoft Online quotas are named "Mos.<name>" (e.g. Mos.Office365Domains).
        private const string MsoQuotaPrefix = "Mos.";

        public List<PackageInfo> GetMyPackages(int userId)
        {
            return ObjectUtils.CreateListFromDataSet<PackageInfo>(GetRawMyPackages(userId));
        }

        public Task<List<int>> GetMyPackageIdsAsync(int userId)
        {
            return Task.Run(() => GetMyPackages(userId).Select(p => p.PackageId).ToList());
        }

        public List<PackageInfo> GetPackages(int userId)
        {
            return ObjectUtils.CreateListFromDataSet<PackageInfo>(GetRawPackages(userId));
        }

        [Obsolete("Deprecated. Please take a look to the code first before using it.")]
        public List<int> GetPackageIdsNoRecurse(int userId)
        {
            // the user's own spaces, without the nested ones
            return GetMyPackages(userId).Select(p => p.PackageId).ToList();
        }

        public DataSet GetNestedPackagesSummary(int packageId)
        {
            return _dataProvider.GetNestedPackagesSummary(ActorId, packageId);
        }

        public List<PackageInfo> GetPackagePackages(int packageId, bool recursive)
        {
            return ObjectUtils.CreateListFromDataSet<PackageInfo>(GetRawPackagePackages(packageId, recursive));
        }

        public DataSet GetRawMyPackages(int userId)
        {
            return _dataProvider.GetMyPackages(ActorId, userId);
        }

        public DataSet GetRawPackages(int userId)
        {
            return _dataProvider.GetPackages(ActorId, userId);
        }

        public DataSet GetRawPackagePackages(int packageId, bool recursive)
        {
            return _dataProvider.GetPackagePackages(ActorId, packageId, recursive);
        }

        public DataSet GetPackagesPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _dataProvider.GetPackagesPaged(ActorId, userId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        public DataSet GetNestedPackagesPaged(int packageId, string filterColumn, string filterValue, int statusId, int planId, int serverId,
            string sortColumn, int startRow, int maximumRows)
        {
            return _dataProvider.GetNestedPackagesPaged(ActorId, packageId, filterColumn, filterValue, statusId, planId, serverId, sortColumn,
                startRow, maximumRows);
        }

        public DataSet SearchServiceItemsPaged(int userId, int itemTypeId, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _dataProvider.SearchServiceItemsPaged(ActorId, userId, itemTypeId, filterValue, sortColumn, startRow, maximumRows);
        }

        public DataSet GetSearchObject(int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow,
            int maximumRows, string colType, string fullType, bool onlyFind)
        {
            // the search walks the user's customers too
            return _dataProvider.GetSearchObject(ActorId, userId, filterColumn, filterValue, statusId, roleId, sortColumn, startRow, maximumRows,
                colType, fullType, true, onlyFind);
        }

        public DataSet GetTextSearchObject(int userId, string filterValue)
        {
            // every kind of object, the first page of matches in any column
            return GetSearchObject(userId, string.Empty, filterValue, 0, 0, string.Empty, 0, 100, string.Empty, string.Empty, false);
        }

        public DataSet GetSearchTableByColumns(string PagedStored, string FilterValue, int MaximumRows, bool Recursive, int PoolID, int ServerID,
            int StatusID, int PlanID, int OrgID, string ItemTypeName, string GroupName, int PackageID, string VPSType, int RoleID, int UserID,
            string FilterColumns)
        {
            return _dataProvider.GetSearchTableByColumns(PagedStored, FilterValue, MaximumRows, Recursive, PoolID, ServerID, ActorId, StatusID,
                PlanID, OrgID, ItemTypeName, GroupName, PackageID, VPSType, RoleID, UserID, FilterColumns);
        }

        public PackageInfo GetPackage(int packageId)
        {
            return ObjectUtils.FillObjectFromDataReader<PackageInfo>(_dataProvider.GetPackage(ActorId, packageId));
        }

        public PackageInfo[] GetPackagesByIds(int[] packageIds)
        {
            // only the spaces the acting user may see
            return packageIds
                .Where(packageId => _dataProvider.GetUserPackageAccess(ActorId, packageId))
                .Select(GetPackage)
                .Where(package => package != null)
                .ToArray();
        }

        public PackageContext GetPackageContext(int packageId, bool excludeMSOQuotas = false)
        {
            PackageInfo package = GetPackage(packageId);
            if (package == null)
            {
                return null;
            }

            var context = new PackageContext { Package = package };

            // table 0: the resource groups, table 1: the quotas with their use
            DataSet ds = GetPackageQuotas(packageId, excludeMSOQuotas, false);

            foreach (DataRow row in ds.Tables[0].Rows)
            {
                var group = new HostingPlanGroupInfo
                {
                    GroupId = (int)row["GroupID"],
                    GroupName = (string)row["GroupName"],
                    Enabled = !(row["ParentEnabled"] is DBNull) && Convert.ToBoolean(row["ParentEnabled"], CultureInfo.InvariantCulture),
                    CalculateDiskSpace = !(row["CalculateDiskSpace"] is DBNull) && Convert.ToBoolean(row["CalculateDiskSpace"], CultureInfo.InvariantCulture),
                    CalculateBandwidth = !(row["CalculateBandwidth"] is DBNull) && Convert.ToBoolean(row["CalculateBandwidth"], CultureInfo.InvariantCulture)
                };
                context.Groups[group.GroupName] = group;
            }

            foreach (DataRow row in ds.Tables[1].Rows)
            {
                QuotaValueInfo quota = CreateQuotaValue(row);
                context.Quotas[quota.QuotaName] = quota;
            }

            return context;
        }

        public PackageContext GetCachedPackageContext(int packageId, bool excludeMSOQuotas = false)
        {
            // one context a space and user for this request's scope
            string key = packageId.ToString(CultureInfo.InvariantCulture) + "|" + excludeMSOQuotas + "|" + ActorId.ToString(CultureInfo.InvariantCulture);
            if (!_packageContextCache.TryGetValue(key, out PackageContext context))
            {
                context = GetPackageContext(packageId, excludeMSOQuotas);
                _packageContextCache[key] = context;
            }

            return context;
        }

        public UserInfo GetPackageOwner(int packageId)
        {
            PackageInfo package = GetPackage(packageId);
            return package == null ? null : _userController.Value.GetUser(package.UserId);
        }

        public int GetPackageOwnerId(int packageId)
        {
            PackageInfo package = GetPackage(packageId);
            return package?.UserId ?? 0;
        }

        public int UpdatePackageName(int packageId, string packageName, string packageComments)
        {
            int packageCheck = _securityContext.CheckPackage(packageId, Base.Security.DemandPackage.IsActive);
            if (packageCheck < 0)
            {
                return packageCheck;
            }

            _dataProvider.UpdatePackageName(ActorId, packageId, packageName, packageComments);
            return 0;
        }

        public int UpdatePackageResellerData(int packageId, int parentPackageId, int planId)
        {
            _dataProvider.UpdatePackageResellerData(ActorId, packageId, parentPackageId, planId);
            return 0;
        }

        public DateTime GetPackageBandwidthUpdate(int packageId)
        {
            return _dataProvider.GetPackageBandwidthUpdate(packageId);
        }

        public void UpdatePackageBandwidthUpdate(int packageId, DateTime updateDate)
        {
            _dataProvider.UpdatePackageBandwidthUpdate(packageId, updateDate);
        }

        public bool GetUserPackageAccess(int userId, int packageId)
        {
            return _dataProvider.GetUserPackageAccess(userId, packageId);
        }

        public int GetPackageServiceId(int packageId, string groupName)
        {
            return _dataProvider.GetPackageServiceId(ActorId, packageId, groupName);
        }

        public List<int> GetPackageServiceIds(int packageId, string groupName)
        {
            // the services of the space whose provider belongs to the group
            var groupServiceIds = new HashSet<int>(_serverController.Value.GetServicesByGroupName(groupName).Select(s => s.ServiceId));
            return GetPackageServices(packageId).Where(groupServiceIds.Contains).ToList();
        }

        public List<int> GetAllPackageServiceIdsOfServer(int packageId, string groupName)
        {
            // every service of the group on the space's server, whether the space holds it or not
            PackageInfo package = GetPackage(packageId);
            if (package == null || package.ServerId <= 0)
            {
                return new List<int>();
            }

            return _serverController.Value.GetServicesByServerIdGroupName(package.ServerId, groupName).Select(s => s.ServiceId).ToList();
        }

        public List<int> GetAllPackageServiceIdsDynamic(int packageId, string groupName)
        {
            // the space's own services of the group, or else those of its server
            List<int> serviceIds = GetPackageServiceIds(packageId, groupName);
            return serviceIds.Count > 0 ? serviceIds : GetAllPackageServiceIdsOfServer(packageId, groupName);
        }

        public List<int> GetPackageServices(int packageId)
        {
            return _dataProvider.GetPackageServices(packageId);
        }

        public int GetPackageServiceIDByParentPackageIdAndGroupName(int parentPackageId, string groupName)
        {
            return _dataProvider.GetPackageServiceIDByParentPackageIdAndGroupName(ActorId, parentPackageId, groupName);
        }

        public void DistributePackageServices(int serverId)
        {
            // the services of the server go to the spaces on it
            _dataProvider.UpdateServerPackageServices(serverId);
        }

        public Task<int> GetDefaultPackageId(int userId)
        {
            return Task.Run(() =>
            {
                List<PackageInfo> packages = GetMyPackages(userId);
                PackageInfo package = packages.FirstOrDefault(p => p.DefaultTopPackage) ?? packages.FirstOrDefault();
                return package?.PackageId ?? 0;
            });
        }

        private readonly Dictionary<string, PackageContext> _packageContextCache = new Dictionary<string, PackageContext>();

        /// <summary>
        /// A quota row of GetPackageQuotas (QuotaValue: what the space has, -1 unlimited; QuotaUsedValue: what it uses).
        /// </summary>
        private static QuotaValueInfo CreateQuotaValue(DataRow row)
        {
            var quota = new QuotaValueInfo
            {
                QuotaId = (int)row["QuotaID"],
                GroupId = (int)row["GroupID"],
                QuotaName = (string)row["QuotaName"],
                QuotaDescription = row["QuotaDescription"] as string,
                QuotaTypeId = (int)row["QuotaTypeID"],
                QuotaAllocatedValue = row["QuotaValue"] is DBNull ? 0 : Convert.ToInt32(row["QuotaValue"], CultureInfo.InvariantCulture),
                QuotaUsedValue = row["QuotaUsedValue"] is DBNull ? 0 : Convert.ToInt32(row["QuotaUsedValue"], CultureInfo.InvariantCulture)
            };

            quota.QuotaExhausted = quota.QuotaAllocatedValue != -1 && quota.QuotaUsedValue >= quota.QuotaAllocatedValue;
            return quota;
        }
    }
}
