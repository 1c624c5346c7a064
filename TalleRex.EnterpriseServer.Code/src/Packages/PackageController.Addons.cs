using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer.Code.Packages
{
    /// <summary>
    /// The add-ons of a space (PackageAddons) and their history (PackageAddonsHistory: each add, change and removal,
    /// with who made it; CheckSpaceAddonsChangesReportLogic reports from it).
    /// </summary>
    public partial class PackageController
    {
        public DataSet GetPackageAddons(int packageId)
        {
            return _dataProvider.GetPackageAddons(ActorId, packageId);
        }

        public List<PackageAddonInfo> GetPackageAddonsList(int packageId)
        {
            return ObjectUtils.CreateListFromDataSet<PackageAddonInfo>(GetPackageAddons(packageId));
        }

        public PackageAddonInfo[] GetPackageAddonsArray(int packageId)
        {
            return GetPackageAddonsList(packageId).ToArray();
        }

        public PackageAddonInfo GetPackageAddon(int packageAddonId)
        {
            return ObjectUtils.FillObjectFromDataReader<PackageAddonInfo>(_dataProvider.GetPackageAddon(ActorId, packageAddonId));
        }

        public PackageResult AddPackageAddonById(int packageId, int addonPlanId, int quantity)
        {
            return AddPackageAddon(new PackageAddonInfo
            {
                PackageId = packageId,
                PlanId = addonPlanId,
                Quantity = quantity,
                StatusId = (int)PackageStatus.Active,
                PurchaseDate = DateTime.Now
            });
        }

        public PackageResult AddPackageAddon(PackageAddonInfo addon)
        {
            var result = new PackageResult();

            int check = CheckAddonChange(addon.PackageId);
            if (check < 0)
            {
                result.Result = check;
                return result;
            }

            // the procedure adds nothing (and answers the quotas the parent would exceed) when the add-on does not fit
            _dataProvider.AddPackageAddon(ActorId, out int addonId, addon.PackageId, addon.PlanId, addon.Quantity, addon.StatusId, addon.PurchaseDate,
                addon.Comments);
            result.Result = addonId;

            if (addonId > 0)
            {
                addon.PackageAddonId = addonId;
                StorePackageAddonHistory(addon, PackageAddonHistoryActionEnum.Added, false);
            }

            return result;
        }

        public PackageResult UpdatePackageAddon(PackageAddonInfo addon)
        {
            var result = new PackageResult();

            PackageAddonInfo stored = GetPackageAddon(addon.PackageAddonId);
            if (stored == null)
            {
                return result;
            }

            int check = CheckAddonChange(stored.PackageId);
            if (check < 0)
            {
                result.Result = check;
                return result;
            }

            _dataProvider.UpdatePackageAddon(ActorId, addon.PackageAddonId, addon.PlanId, addon.Quantity, addon.StatusId, addon.PurchaseDate, addon.Comments);
            result.Result = addon.PackageAddonId;

            addon.PackageId = stored.PackageId;
            StorePackageAddonHistory(addon, PackageAddonHistoryActionEnum.Updated, false);
            return result;
        }

        public int DeletePackageAddon(int packageAddonId)
        {
            return DeletePackageAddon(packageAddonId, ActorId);
        }

        public int DeletePackageAddon(int packageAddonId, int deletedByUserId)
        {
            PackageAddonInfo addon = GetPackageAddon(packageAddonId);
            if (addon == null)
            {
                return 0;
            }

            int check = CheckAddonChange(addon.PackageId);
            return check < 0 ? check : RemoveAddon(addon, deletedByUserId);
        }

        public int DeleteSimilarPackageAddons(int packageAddonId, int deletedByUserId)
        {
            PackageAddonInfo addon = GetPackageAddon(packageAddonId);
            if (addon == null)
            {
                return 0;
            }

            int check = CheckAddonChange(addon.PackageId);
            return check < 0 ? check : RemoveSimilarAddons(addon, deletedByUserId);
        }

        public int DeletePackageAddonAsOperator(int packageAddonId, int deletedByUserId)
        {
            // an operator removes add-ons from spaces of other users: only the account is checked, the procedure checks the rights
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            PackageAddonInfo addon = GetPackageAddon(packageAddonId);
            return addon == null ? 0 : RemoveAddon(addon, deletedByUserId);
        }

        public int DeleteSimilarPackageAddonsAsOperator(int packageAddonId, int deletedByUserId)
        {
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            PackageAddonInfo addon = GetPackageAddon(packageAddonId);
            return addon == null ? 0 : RemoveSimilarAddons(addon, deletedByUserId);
        }

        public void StorePackageAddonHistory(PackageAddonInfo packageAddonInfo, PackageAddonHistoryActionEnum action, bool isNotificationProcessed)
        {
            // who made the change: the add-on's modifier when set, else the acting user
            int modifiedBy = packageAddonInfo.ModifiedByUserId > 0 ? packageAddonInfo.ModifiedByUserId : ActorId;
            UserInfo modifier = _userController.Value.GetUser(modifiedBy);
            string addonName = packageAddonInfo.PlanName ?? GetHostingPlan(packageAddonInfo.PlanId)?.PlanName;

            bool ecommerceManaged = false;
            using (IDataReader reader = _dataProvider.GetPackageAddon(ActorId, packageAddonInfo.PackageAddonId))
            {
                if (reader.Read() && !(reader["IsEcommerceManaged"] is DBNull))
                {
                    ecommerceManaged = Convert.ToBoolean(reader["IsEcommerceManaged"], CultureInfo.InvariantCulture);
                }
            }

            _dataProvider.AddPackageAddonHistory(packageAddonInfo.PackageId, packageAddonInfo.PackageAddonId, packageAddonInfo.PlanId, addonName,
                packageAddonInfo.Quantity, packageAddonInfo.PurchaseDate, packageAddonInfo.Comments, packageAddonInfo.StatusId, ecommerceManaged,
                (int)action, isNotificationProcessed, modifiedBy, modifier == null ? null : (modifier.FirstName + " " + modifier.LastName).Trim(), null);
        }

        public List<PackageAddonHistory> GetPackageAddonsHistory(int packageId, bool? isNotificationProcessed)
        {
            return ReadAddonHistory(_dataProvider.GetPackageAddonsHistory(packageId, isNotificationProcessed));
        }

        public void UpdatePackageAddonHistorySetNotificationProcessed(int packageId, int packageAddonID)
        {
            _dataProvider.UpdatePackageAddonHistorySetNotificationProcessed(packageId, packageAddonID);
        }

        public PackageAddonHistory GetPackageAddonHistorySingleLatest(int packageId, int packageAddonID, bool? isNotificationProcessed = null)
        {
            return ReadAddonHistory(_dataProvider.GetPackageAddonHistorySingleLatest(packageId, packageAddonID, isNotificationProcessed)).FirstOrDefault();
        }

        public Task<bool> GetPackageAddonsHistoryExistsForTicket(string ticketId, DateTime? startDateTime)
        {
            return Task.Run(() => _dataProvider.GetPackageAddonsHistoryExistsForTicket(ticketId, startDateTime));
        }

        /// <summary>
        /// An add-on of the space may change when the account is no demo and the space is active.
        /// </summary>
        private int CheckAddonChange(int packageId)
        {
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            return _securityContext.CheckPackage(packageId, DemandPackage.IsActive);
        }

        private int RemoveAddon(PackageAddonInfo addon, int deletedByUserId)
        {
            addon.ModifiedByUserId = deletedByUserId;
            StorePackageAddonHistory(addon, PackageAddonHistoryActionEnum.Removed, false);
            _dataProvider.DeletePackageAddon(ActorId, addon.PackageAddonId);
            return 0;
        }

        /// <summary>
        /// The add-on and the others of its space taken from the same add-on plan.
        /// </summary>
        private int RemoveSimilarAddons(PackageAddonInfo addon, int deletedByUserId)
        {
            foreach (PackageAddonInfo similar in GetPackageAddonsList(addon.PackageId).Where(a => a.PlanId == addon.PlanId))
            {
                similar.PackageId = addon.PackageId;
                RemoveAddon(similar, deletedByUserId);
            }

            return 0;
        }

        private static List<PackageAddonHistory> ReadAddonHistory(DataSet ds)
        {
            // the ActionId column carries the action, StatusID the status
            return ds.Tables[0].Rows.Cast<DataRow>().Select(row =>
            {
                var history = new PackageAddonHistory();
                history.Id = Convert.ToInt32(row["Id"], CultureInfo.InvariantCulture);
                history.PackageAddonID = Convert.ToInt32(row["PackageAddonID"], CultureInfo.InvariantCulture);
                history.PlanID = row["PlanID"] is DBNull ? 0 : Convert.ToInt32(row["PlanID"], CultureInfo.InvariantCulture);
                history.AddonName = row["AddonName"] as string;
                history.Quantity = row["Quantity"] is DBNull ? 0 : Convert.ToInt32(row["Quantity"], CultureInfo.InvariantCulture);
                history.StatusID = row["StatusID"] is DBNull ? 0 : Convert.ToInt32(row["StatusID"], CultureInfo.InvariantCulture);
                history.Status = (PackageAddonStatusEnum)history.StatusID;
                history.PurchaseDate = row["PurchaseDate"] is DBNull ? default : (DateTime)row["PurchaseDate"];
                history.ModifiedDate = row["ModifiedDate"] is DBNull ? default : (DateTime)row["ModifiedDate"];
                history.Comments = row["Comments"] as string;
                history.EcommerceManaged = !(row["EcommerceManaged"] is DBNull) && (bool)row["EcommerceManaged"];
                history.Ticket = row["Ticket"] as string;
                history.Action = (PackageAddonHistoryActionEnum)Convert.ToInt32(row["ActionId"], CultureInfo.InvariantCulture);
                history.ModifiedByFullName = row["ModifiedByFullName"] as string;
                return history;
            }).ToList();
        }
    }
}
