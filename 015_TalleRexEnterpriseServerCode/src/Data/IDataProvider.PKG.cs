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
    }
}
