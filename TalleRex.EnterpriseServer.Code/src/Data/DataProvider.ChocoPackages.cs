using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class DataProvider
    {
        public DataSet GetChocoPackagesPaged(int sourceId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int? status)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", sourceId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@Status", (object)status ?? DBNull.Value) };
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetChocoPackagesPaged", parameters.ToArray());
        }
    }
}
