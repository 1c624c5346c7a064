using System;
using System.Data;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>
        /// GetServiceItemsPaged with its @ServiceID (Migration 4820), which the overload without it leaves at 0.
        /// </summary>
        DataSet GetServiceItemsPaged(int actorId, int packageId, string groupName, string itemTypeName, int serverId, int serviceId,
            bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        /// <summary>
        /// Sets the stored class name of a service item type.
        /// </summary>
        void UpdateServiceItemTypeName(int itemTypeId, string typeName);
        /// <summary>
        /// A stored state of a space's add-on (Migrations 3037, 4278: AddPackageAddonHistory).
        /// </summary>
        void AddPackageAddonHistory(int packageId, int packageAddonId, int planId, string addonName, int quantity, DateTime purchaseDate,
            string comments, int statusId, bool ecommerceManaged, int actionId, bool isNotificationProcessed, int modifiedBy,
            string modifiedByFullName, string ticket);

        DataSet GetPackageAddonsHistory(int packageId, bool? isNotificationProcessed);

        void UpdatePackageAddonHistorySetNotificationProcessed(int packageId, int packageAddonId);

        DataSet GetPackageAddonHistorySingleLatest(int packageId, int packageAddonId, bool? isNotificationProcessed);

        /// <summary>
        /// Whether an add-on change was recorded for the ticket (since startDateTime when given).
        /// </summary>
        bool GetPackageAddonsHistoryExistsForTicket(string ticket, DateTime? startDateTime);

        /// <summary>
        /// Puts newServiceId in place of oldServiceId among the space's services (PackageServices), or adds it when the
        /// space had none there.
        /// </summary>
        void SwitchPackageServiceId(int packageId, int oldServiceId, int newServiceId);
    }
}
