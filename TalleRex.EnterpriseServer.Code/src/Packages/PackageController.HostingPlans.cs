using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer.Code.Packages
{
    /// <summary>
    /// Hosting plans and add-on plans (HostingPlans rows with IsAddon), their groups and quotas.
    /// </summary>
    public partial class PackageController
    {
        public DataSet GetHostingPlans(int userId, bool? inheritableByReseller, bool importAll)
        {
            return _dataProvider.GetHostingPlans(ActorId, userId, inheritableByReseller, importAll);
        }

        public HostingPlanInfo[] GetHostingPlansArray(int userId, bool? inheritableByReseller, bool importAll)
        {
            return ObjectUtils.CreateListFromDataSet<HostingPlanInfo>(GetHostingPlans(userId, inheritableByReseller, importAll)).ToArray();
        }

        public DataSet GetHostingAddons(int userId, bool? inheritableByReseller, bool importAll)
        {
            return _dataProvider.GetHostingAddons(ActorId, userId, inheritableByReseller, importAll);
        }

        public Task<HostingAddonInfo[]> GetHostingAddonsArray(int userId, bool? inheritableByReseller, bool importAll)
        {
            return Task.Run(() => ObjectUtils.CreateListFromDataSet<HostingAddonInfo>(GetHostingAddons(userId, inheritableByReseller, importAll)).ToArray());
        }

        public async Task<bool> HasAvailableInheritableAddons(int userId)
        {
            // the add-ons the user's reseller lets its customers take
            return (await GetHostingAddonsArray(userId, true, false)).Length > 0;
        }

        public Task<bool> AddonExceedsQuota(int packageId, int addonId, int quantity)
        {
            return Task.Run(() => AddonChangeExceedsQuota(packageId, addonId, quantity, 0, 0));
        }

        public int CheckAbilityOfPackageAddonChange(int packageAddonId, int packageId, int newAddonPlanId, int newQuantity, PackageStatus newStatus)
        {
            // only an active add-on raises the space's quotas; the add-on's present share comes off first
            if (newStatus != PackageStatus.Active)
            {
                return 0;
            }

            PackageAddonInfo current = packageAddonId > 0 ? GetPackageAddon(packageAddonId) : null;
            bool currentActive = current != null && current.StatusId == (int)PackageStatus.Active;

            return AddonChangeExceedsQuota(packageId, newAddonPlanId, newQuantity, currentActive ? current.PlanId : 0, currentActive ? current.Quantity : 0)
                ? BusinessErrorCodes.ERROR_PACKAGE_ADDON_EXCEEDS_QUOTA
                : 0;
        }

        /// <summary>
        /// An add-on raises the space's quotas by its own values times the quantity (less what a replaced add-on gave);
        /// it exceeds when a raised quota then goes beyond what the parent space itself has.
        /// </summary>
        private bool AddonChangeExceedsQuota(int packageId, int addonPlanId, int quantity, int replacedPlanId, int replacedQuantity)
        {
            PackageInfo package = GetPackage(packageId);
            if (package == null || package.ParentPackageId <= 0)
            {
                return false;
            }

            PackageContext parent = GetPackageContext(package.ParentPackageId);
            PackageContext space = GetPackageContext(packageId);
            Dictionary<int, int> replaced = replacedPlanId > 0
                ? _dataProvider.GetHostingPlanQuotasInfo(replacedPlanId).ToDictionary(q => q.QuotaId, q => q.QuotaValue)
                : new Dictionary<int, int>();

            foreach (HostingPlanQuotaInfo addonQuota in _dataProvider.GetHostingPlanQuotasInfo(addonPlanId).Where(q => q.QuotaValue > 0))
            {
                QuotaValueInfo parentQuota = parent.QuotasArray.FirstOrDefault(q => q.QuotaId == addonQuota.QuotaId);
                QuotaValueInfo spaceQuota = space.QuotasArray.FirstOrDefault(q => q.QuotaId == addonQuota.QuotaId);
                if (parentQuota == null || parentQuota.QuotaAllocatedValue == -1 || parentQuota.QuotaTypeId == 1)
                {
                    continue;
                }

                int current = spaceQuota == null || spaceQuota.QuotaAllocatedValue == -1 ? 0 : spaceQuota.QuotaAllocatedValue;
                replaced.TryGetValue(addonQuota.QuotaId, out int replacedValue);
                if (current - replacedValue * replacedQuantity + addonQuota.QuotaValue * quantity > parentQuota.QuotaAllocatedValue)
                {
                    return true;
                }
            }

            return false;
        }

        public HostingPlanInfo GetHostingPlan(int planId)
        {
            return ObjectUtils.FillObjectFromDataReader<HostingPlanInfo>(_dataProvider.GetHostingPlan(ActorId, planId));
        }

        public int GetHostingPlanPackageId(int planId)
        {
            HostingPlanInfo plan = GetHostingPlan(planId);
            return plan?.PackageId ?? 0;
        }

        public DataSet GetHostingPlanQuotas(int packageId, int planId, int serverId)
        {
            return _dataProvider.GetHostingPlanQuotas(ActorId, packageId, planId, serverId);
        }

        public HostingPlanContext GetHostingPlanContext(int planId)
        {
            HostingPlanInfo plan = GetHostingPlan(planId);
            if (plan == null)
            {
                return null;
            }

            // table 0: the groups, table 1: the quotas with the plan's values
            DataSet ds = GetHostingPlanQuotas(plan.PackageId, planId, plan.ServerId);
            return new HostingPlanContext
            {
                QuotasArray = ds.Tables[1].Rows.Cast<DataRow>().Select(row => new QuotaValueInfo
                {
                    QuotaId = (int)row["QuotaID"],
                    GroupId = (int)row["GroupID"],
                    QuotaName = (string)row["QuotaName"],
                    QuotaDescription = row["QuotaDescription"] as string,
                    QuotaTypeId = (int)row["QuotaTypeID"],
                    QuotaAllocatedValue = row["QuotaValue"] is DBNull ? 0 : Convert.ToInt32(row["QuotaValue"], CultureInfo.InvariantCulture)
                }).ToArray()
            };
        }

        public List<HostingPlanInfo> GetUserAvailableHostingPlans(int userId, int ownerId)
        {
            return ObjectUtils.CreateListFromDataSet<HostingPlanInfo>(_dataProvider.GetUserAvailableHostingPlans(ActorId, userId, ownerId));
        }

        public List<HostingPlanInfo> GetUserAvailableHostingAddons(int userId)
        {
            return ObjectUtils.CreateListFromDataSet<HostingPlanInfo>(_dataProvider.GetUserAvailableHostingAddons(ActorId, userId));
        }

        public int AddHostingPlan(HostingPlanInfo plan)
        {
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            return _dataProvider.AddHostingPlan(ActorId, plan.UserId, plan.PackageId, plan.PlanName, plan.PlanDescription, plan.Available,
                plan.ServerId, plan.SetupPrice, plan.RecurringPrice, plan.RecurrenceUnit, plan.RecurrenceLength, plan.IsAddon, false, 0,
                BuildPlanQuotasXml(plan.Groups, plan.Quotas));
        }

        public PackageResult UpdateHostingPlan(HostingPlanInfo plan)
        {
            var result = new PackageResult();

            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                result.Result = accountCheck;
                return result;
            }

            // the plan keeps whether resellers may take it over
            bool inheritableByReseller = false;
            using (IDataReader reader = _dataProvider.GetHostingPlan(ActorId, plan.PlanId))
            {
                if (reader.Read() && !(reader["InheritableByReseller"] is DBNull))
                {
                    inheritableByReseller = Convert.ToBoolean(reader["InheritableByReseller"], CultureInfo.InvariantCulture);
                }
            }

            _dataProvider.UpdateHostingPlan(ActorId, plan.PlanId, plan.PackageId, plan.ServerId, plan.PlanName, plan.PlanDescription, plan.Available,
                plan.SetupPrice, plan.RecurringPrice, plan.RecurrenceUnit, plan.RecurrenceLength, inheritableByReseller,
                BuildPlanQuotasXml(plan.Groups, plan.Quotas));
            result.Result = plan.PlanId;
            return result;
        }

        public int DeleteHostingPlan(int planId)
        {
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            return _dataProvider.DeleteHostingPlan(ActorId, planId);
        }

        public HostingAddOnCustomer[] GetHostingAddOnCustomers(int planId)
        {
            // the spaces holding an add-on of the plan, with their owners
            var customers = new List<HostingAddOnCustomer>();
            foreach (PackageInfo package in GetSpacesOfPlanOwner(planId))
            {
                foreach (PackageAddonInfo addon in GetPackageAddonsList(package.PackageId).Where(a => a.PlanId == planId))
                {
                    UserInfo owner = _userController.Value.GetUser(package.UserId);
                    customers.Add(new HostingAddOnCustomer
                    {
                        PackageAddonId = addon.PackageAddonId,
                        PlanId = planId,
                        PlanName = addon.PlanName,
                        PackageId = package.PackageId,
                        PackageName = package.PackageName,
                        UserId = package.UserId,
                        UserName = owner?.Username,
                        CompanyName = owner?.CompanyName
                    });
                }
            }

            return customers.ToArray();
        }

        public HostingPlanCustomer[] GetHostingPlanCustomers(int planId)
        {
            // the spaces made from the plan
            return GetSpacesOfPlanOwner(planId)
                .Where(package => package.PlanId == planId)
                .Select(package => new HostingPlanCustomer
                {
                    PackageId = package.PackageId,
                    PackageName = package.PackageName,
                    CompanyName = _userController.Value.GetUser(package.UserId)?.CompanyName
                })
                .ToArray();
        }

        public bool CheckResourceGroupExistsInHostingPlans(string groupName)
        {
            // some plan holds a quota of the group
            var group = _serverController.Value.GetResourceGroupByName(groupName);
            if (group == null)
            {
                return false;
            }

            var groupQuotaIds = new HashSet<int>(_dataProvider.GetQuotas().Tables[0].Rows.Cast<DataRow>()
                .Where(row => (int)row["GroupID"] == group.GroupId)
                .Select(row => (int)row["QuotaID"]));

            DataSet plans = _dataProvider.GetHostingPlans(ActorId, SecurityContext.AdminId, null, true);
            return plans.Tables[0].Rows.Cast<DataRow>().Any(row =>
                _dataProvider.GetHostingPlanQuotasInfo((int)row["PlanID"]).Any(q => groupQuotaIds.Contains(q.QuotaId)));
        }

        /// <summary>
        /// The spaces under the space the plan belongs to, where its customers' spaces stand.
        /// </summary>
        private List<PackageInfo> GetSpacesOfPlanOwner(int planId)
        {
            HostingPlanInfo plan = GetHostingPlan(planId);
            return plan == null || plan.PackageId <= 0 ? new List<PackageInfo>() : GetPackagePackages(plan.PackageId, true);
        }

        /// <summary>
        /// A plan's groups and quotas as the plan procedures take them:
        /// &lt;plan&gt;&lt;groups&gt;&lt;group id enabled calculateDiskSpace calculateBandwidth/&gt;&lt;/groups&gt;&lt;quotas&gt;&lt;quota id value/&gt;&lt;/quotas&gt;&lt;/plan&gt;.
        /// </summary>
        private static string BuildPlanQuotasXml(HostingPlanGroupInfo[] groups, HostingPlanQuotaInfo[] quotas)
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement("plan");

            XmlElement groupsNode = doc.CreateElement("groups");
            foreach (HostingPlanGroupInfo group in groups ?? new HostingPlanGroupInfo[0])
            {
                XmlElement node = doc.CreateElement("group");
                node.SetAttribute("id", group.GroupId.ToString(CultureInfo.InvariantCulture));
                node.SetAttribute("enabled", group.Enabled ? "1" : "0");
                node.SetAttribute("calculateDiskSpace", group.CalculateDiskSpace ? "1" : "0");
                node.SetAttribute("calculateBandwidth", group.CalculateBandwidth ? "1" : "0");
                groupsNode.AppendChild(node);
            }

            XmlElement quotasNode = doc.CreateElement("quotas");
            foreach (HostingPlanQuotaInfo quota in quotas ?? new HostingPlanQuotaInfo[0])
            {
                XmlElement node = doc.CreateElement("quota");
                node.SetAttribute("id", quota.QuotaId.ToString(CultureInfo.InvariantCulture));
                node.SetAttribute("value", quota.QuotaValue.ToString(CultureInfo.InvariantCulture));
                quotasNode.AppendChild(node);
            }

            root.AppendChild(groupsNode);
            root.AppendChild(quotasNode);
            return root.OuterXml;
        }
    }
}
