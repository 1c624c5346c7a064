using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class DataProvider
    {
        public IDataReader GetPAMRequestsPaged(int actorId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
            int userId, int accessStatusId, int currentAccessStatusId, DateTime? dateFrom, DateTime? dateTo, int customerId)
        {
            var parameters = PagedAccessRequestParameters(actorId, filterColumn, filterValue, sortColumn, startRow, maximumRows, userId, accessStatusId,
                currentAccessStatusId, dateFrom, dateTo, customerId);
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPAMRequestsPaged", parameters.ToArray());
        }

        public IDataReader GetAccessRequestsPaged(int actorId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
            int userId, int accessStatusId, int currentAccessStatusId, DateTime? dateFrom, DateTime? dateTo, int customerId, int requestType)
        {
            var parameters = PagedAccessRequestParameters(actorId, filterColumn, filterValue, sortColumn, startRow, maximumRows, userId, accessStatusId,
                currentAccessStatusId, dateFrom, dateTo, customerId);
            parameters.Add(new SqlParameter("@RequestType", requestType));
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAccessRequestsPaged", parameters.ToArray());
        }

        public IDataReader GetPAMAccessUserActionsHistoryPaged(int actorId, string filterColumn, string filterValue, string sortColumn, int startRow,
            int maximumRows, int userId, int actionId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@UserId", userId), new SqlParameter("@ActionId", actionId) };
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPAMAccessUserActionsHistoryPaged", parameters.ToArray());
        }

        private static List<SqlParameter> PagedAccessRequestParameters(int actorId, string filterColumn, string filterValue, string sortColumn, int startRow,
            int maximumRows, int userId, int accessStatusId, int currentAccessStatusId, DateTime? dateFrom, DateTime? dateTo, int customerId)
            => new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@UserId", userId), new SqlParameter("@AccessStatusId", accessStatusId), new SqlParameter("@CurrentAccessStatusId", currentAccessStatusId), new SqlParameter("@DateFrom", (object)dateFrom ?? DBNull.Value), new SqlParameter("@DateTo", (object)dateTo ?? DBNull.Value), new SqlParameter("@CustomerId", customerId) };
    }
}
