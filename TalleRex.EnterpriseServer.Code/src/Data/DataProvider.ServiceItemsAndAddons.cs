using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class DataProvider
    {
        public DataSet GetServiceItemsPaged(int actorId, int packageId, string groupName, string itemTypeName, int serverId, int serviceId,
            bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", packageId), new SqlParameter("@GroupName", (object)groupName ?? DBNull.Value), new SqlParameter("@ItemTypeName", (object)itemTypeName ?? DBNull.Value), new SqlParameter("@ServerID", serverId), new SqlParameter("@ServiceID", serviceId), new SqlParameter("@Recursive", recursive), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServiceItemsPaged", parameters.ToArray());
            return result;
        }

        // No procedure writes ServiceItemTypes.TypeName: a parameterized statement does.
        public void UpdateServiceItemTypeName(int itemTypeId, string typeName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemTypeID", itemTypeId), new SqlParameter("@TypeName", (object)typeName ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, "UPDATE dbo.ServiceItemTypes SET TypeName = @TypeName WHERE ItemTypeID = @ItemTypeID", parameters.ToArray());
        }

        public void AddPackageAddonHistory(int packageId, int packageAddonId, int planId, string addonName, int quantity, DateTime purchaseDate,
            string comments, int statusId, bool ecommerceManaged, int actionId, bool isNotificationProcessed, int modifiedBy,
            string modifiedByFullName, string ticket)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageID", packageId), new SqlParameter("@PackageAddonID", packageAddonId), new SqlParameter("@PlanID", planId), new SqlParameter("@AddonName", (object)addonName ?? DBNull.Value), new SqlParameter("@Quantity", quantity), new SqlParameter("@PurchaseDate", purchaseDate), new SqlParameter("@Comments", (object)comments ?? DBNull.Value), new SqlParameter("@StatusID", statusId), new SqlParameter("@EcommerceManaged", ecommerceManaged), new SqlParameter("@ActionId", actionId), new SqlParameter("@IsNotificationProcessed", isNotificationProcessed), new SqlParameter("@ModifiedBy", modifiedBy), new SqlParameter("@ModifiedByFullName", (object)modifiedByFullName ?? DBNull.Value), new SqlParameter("@Ticket", (object)ticket ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddPackageAddonHistory", parameters.ToArray());
        }

        public DataSet GetPackageAddonsHistory(int packageId, bool? isNotificationProcessed)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageID", packageId), new SqlParameter("@IsNotificationProcessed", (object)isNotificationProcessed ?? DBNull.Value) };
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageAddonsHistory", parameters.ToArray());
        }

        public void UpdatePackageAddonHistorySetNotificationProcessed(int packageId, int packageAddonId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageID", packageId), new SqlParameter("@PackageAddonID", packageAddonId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdatePackageAddonHistorySetNotificationProcessed", parameters.ToArray());
        }

        public DataSet GetPackageAddonHistorySingleLatest(int packageId, int packageAddonId, bool? isNotificationProcessed)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageID", packageId), new SqlParameter("@PackageAddonID", packageAddonId), new SqlParameter("@IsNotificationProcessed", (object)isNotificationProcessed ?? DBNull.Value) };
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageAddonHistorySingleLatest", parameters.ToArray());
        }

        // No procedure looks add-on history up by ticket: a parameterized statement does.
        public bool GetPackageAddonsHistoryExistsForTicket(string ticket, DateTime? startDateTime)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Ticket", (object)ticket ?? DBNull.Value), new SqlParameter("@StartDate", (object)startDateTime ?? DBNull.Value) };
            object found = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text,
                "SELECT CASE WHEN EXISTS (SELECT 1 FROM dbo.PackageAddonsHistory WHERE Ticket = @Ticket AND (@StartDate IS NULL OR ModifiedDate >= @StartDate)) THEN 1 ELSE 0 END",
                parameters.ToArray());
            return Convert.ToInt32(found) == 1;
        }

        // No procedure switches one service of a space for another: a parameterized statement does.
        public void SwitchPackageServiceId(int packageId, int oldServiceId, int newServiceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageID", packageId), new SqlParameter("@OldServiceID", oldServiceId), new SqlParameter("@NewServiceID", newServiceId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text,
                "UPDATE dbo.PackageServices SET ServiceID = @NewServiceID WHERE PackageID = @PackageID AND ServiceID = @OldServiceID; IF @@ROWCOUNT = 0 INSERT INTO dbo.PackageServices (PackageID, ServiceID) VALUES (@PackageID, @NewServiceID)",
                parameters.ToArray());
        }
    }
}
