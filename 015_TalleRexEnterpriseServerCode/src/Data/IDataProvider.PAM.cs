using System;
using System.Data;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>018's GetPAMRequestsPaged: the number of matching privileged access requests, then the page.</summary>
        IDataReader GetPAMRequestsPaged(int actorId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
            int userId, int accessStatusId, int currentAccessStatusId, DateTime? dateFrom, DateTime? dateTo, int customerId);

        /// <summary>018's GetAccessRequestsPaged: the number of matching access requests, then the page.</summary>
        IDataReader GetAccessRequestsPaged(int actorId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
            int userId, int accessStatusId, int currentAccessStatusId, DateTime? dateFrom, DateTime? dateTo, int customerId, int requestType);

        /// <summary>018's GetPAMAccessUserActionsHistoryPaged: the number of matching history rows, then the page.</summary>
        IDataReader GetPAMAccessUserActionsHistoryPaged(int actorId, string filterColumn, string filterValue, string sortColumn, int startRow,
            int maximumRows, int userId, int actionId);
    }
}
