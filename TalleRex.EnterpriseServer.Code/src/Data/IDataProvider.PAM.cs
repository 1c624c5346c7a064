using System;
using System.Data;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>TalleRex.EnterpriseServer.DataBase's GetPAMRequestsPaged: the number of matching privileged access requests, then the page.</summary>
        IDataReader GetPAMRequestsPaged(int actorId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
            int userId, int accessStatusId, int currentAccessStatusId, DateTime? dateFrom, DateTime? dateTo, int customerId);

        /// <summary>TalleRex.EnterpriseServer.DataBase's GetAccessRequestsPaged: the number of matching access requests, then the page.</summary>
        IDataReader GetAccessRequestsPaged(int actorId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
            int userId, int accessStatusId, int currentAccessStatusId, DateTime? dateFrom, DateTime? dateTo, int customerId, int requestType);

        /// <summary>TalleRex.EnterpriseServer.DataBase's GetPAMAccessUserActionsHistoryPaged: the number of matching history rows, then the page.</summary>
        IDataReader GetPAMAccessUserActionsHistoryPaged(int actorId, string filterColumn, string filterValue, string sortColumn, int startRow,
            int maximumRows, int userId, int actionId);

        /// <summary>TalleRex.EnterpriseServer.DataBase's AddPrivilegedAccessManagementRequest; the new id.</summary>
        int AddPrivilegedAccessManagementRequest(Guid accessTokenGuid, int customerId, int accessUserId, int timeToLeave, int accessStatus,
            string reasonForElevation, string ipAddress, DateTime expirationDate);

        /// <summary>TalleRex.EnterpriseServer.DataBase's GetPrivilegedAccessManagementRequestByGuid (expired requests and accesses marked first).</summary>
        IDataReader GetPrivilegedAccessManagementRequestByGuid(Guid accessTokenGuid);


        /// <summary>TalleRex.EnterpriseServer.DataBase's AddPAMRequestShadowGroup: the shadow group as the request takes it; the new id.</summary>
        int AddPAMRequestShadowGroup(int pamRequestId, int groupId, string displayNameHistory, string shadowGroupHistory, bool requiredAuthenticationHistory);

        /// <summary>TalleRex.EnterpriseServer.DataBase's GetPAMRequestShadowGroup: the request's shadow groups (the group decrypted).</summary>
        IDataReader GetPAMRequestShadowGroup(int pamRequestId);

        /// <summary>TalleRex.EnterpriseServer.DataBase's GetServicePAMShadowGroupById (the group decrypted).</summary>
        IDataReader GetServicePAMShadowGroupById(int groupId);

        /// <summary>TalleRex.EnterpriseServer.DataBase's AddPrivilegedAccessManagementRequestHistory: an action taken on a user's access to a shadow group.</summary>
        void AddPrivilegedAccessManagementRequestHistory(int accessUserId, int groupId, string shadowGroup, string shadowGroupDisplayName, string comments,
            int actionId, int createdBy, string createdByFullName);
    }
}
