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

        public int AddPrivilegedAccessManagementRequest(Guid accessTokenGuid, int customerId, int accessUserId, int timeToLeave, int accessStatus,
            string reasonForElevation, string ipAddress, DateTime expirationDate)
        {
            var outId = new SqlParameter("@Id", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@AccessTokenGuid", accessTokenGuid), new SqlParameter("@CustomerId", customerId), new SqlParameter("@AccessUserId", accessUserId), new SqlParameter("@TimeToLeave", timeToLeave), new SqlParameter("@AccessStatus", accessStatus), new SqlParameter("@ReasonForElevation", (object)reasonForElevation ?? DBNull.Value), new SqlParameter("@IPAddress", (object)ipAddress ?? DBNull.Value), new SqlParameter("@ExpirationDate", expirationDate), outId };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddPrivilegedAccessManagementRequest", parameters.ToArray());
            return ToValue<int>(outId.Value);
        }

        public IDataReader GetPrivilegedAccessManagementRequestByGuid(Guid accessTokenGuid)
            => SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPrivilegedAccessManagementRequestByGuid", new SqlParameter("@AccessTokenGuid", accessTokenGuid));

        public int AddPAMRequestShadowGroup(int pamRequestId, int groupId, string displayNameHistory, string shadowGroupHistory, bool requiredAuthenticationHistory)
        {
            var outId = new SqlParameter("@Id", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@PAMRequestId", pamRequestId), new SqlParameter("@GroupId", groupId), new SqlParameter("@DisplayNameHistory", (object)displayNameHistory ?? DBNull.Value), new SqlParameter("@ShadowGroupHistory", (object)shadowGroupHistory ?? DBNull.Value), new SqlParameter("@RequiredAuthenticationHistory", requiredAuthenticationHistory), outId };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddPAMRequestShadowGroup", parameters.ToArray());
            return ToValue<int>(outId.Value);
        }

        public IDataReader GetPAMRequestShadowGroup(int pamRequestId)
            => SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPAMRequestShadowGroup", new SqlParameter("@PAMRequestId", pamRequestId));

        public IDataReader GetServicePAMShadowGroupById(int groupId)
            => SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServicePAMShadowGroupById", new SqlParameter("@GroupId", groupId));

        public void AddPrivilegedAccessManagementRequestHistory(int accessUserId, int groupId, string shadowGroup, string shadowGroupDisplayName, string comments,
            int actionId, int createdBy, string createdByFullName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccessUserId", accessUserId), new SqlParameter("@GroupId", groupId), new SqlParameter("@ShadowGroup", (object)shadowGroup ?? DBNull.Value), new SqlParameter("@ShadowGroupDisplayName", (object)shadowGroupDisplayName ?? DBNull.Value), new SqlParameter("@Comments", (object)comments ?? DBNull.Value), new SqlParameter("@ActionId", actionId), new SqlParameter("@CreatedBy", createdBy), new SqlParameter("@CreatedByFullName", (object)createdByFullName ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddPrivilegedAccessManagementRequestHistory", parameters.ToArray());
        }

        private static List<SqlParameter> PagedAccessRequestParameters(int actorId, string filterColumn, string filterValue, string sortColumn, int startRow,
            int maximumRows, int userId, int accessStatusId, int currentAccessStatusId, DateTime? dateFrom, DateTime? dateTo, int customerId)
            => new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@UserId", userId), new SqlParameter("@AccessStatusId", accessStatusId), new SqlParameter("@CurrentAccessStatusId", currentAccessStatusId), new SqlParameter("@DateFrom", (object)dateFrom ?? DBNull.Value), new SqlParameter("@DateTo", (object)dateTo ?? DBNull.Value), new SqlParameter("@CustomerId", customerId) };
    }
}
