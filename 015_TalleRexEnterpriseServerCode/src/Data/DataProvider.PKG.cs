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
    }
}
