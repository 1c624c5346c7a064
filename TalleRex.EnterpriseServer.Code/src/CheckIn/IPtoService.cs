/*
 * Declares PTO request creation, paged reading, approval, decline, cancel, date conflict checks
 * and notifications.
 */
using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public interface IPtoService
    {
		Task CreatePtoRequestAsync(PtoRequest request);
		Task<PagedData<PtoRequest>> GetPtoRequestsAsync(DataQueryOptions queryOptions, int? userId = default);
		/// <summary>
		/// Approval returns a ResultObject, while decline and cancel return bool.
		/// </summary>
		Task<ResultObject> ApprovePtoRequestsAsync(int[] ids);
		Task<bool> DeclinePtoRequestsAsync(int[] ids);
		Task<bool> CancelPtoRequestsAsync(int[] ids, int? userId, string reason);
		/// <summary>
		/// excludeRequestId defaults to null, so a conflict check can leave out one existing
		/// request.
		/// </summary>
		Task<bool> HasPtoDateConflictAsync(int userId, DateTime dateFrom, DateTime dateTo, int? excludeRequestId = default);
		Task SendPtoApprovalNotificationAsync(int[] ids);
		Task SendPtoRequestApprovedDeclinedNotificationAsync(int[] ids, bool isApproved, int authorizerId);
		/// <summary>
		/// This is the only synchronous member.
		/// </summary>
		void SendApprovedPtoDeletedNotification(ApprovedPtoDeletedNotificationData[] deletedPtoData);
	}
}
