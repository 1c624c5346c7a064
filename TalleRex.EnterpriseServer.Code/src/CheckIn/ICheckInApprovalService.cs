/*
 * Declares the approval flow for check-in time. It covers paged history and request detail reads,
 * creation of approval and weekly overtime requests, and approve or decline by point ids or by
 * child request. It also covers notification sends, both for given requests and for all pending
 * daily or weekly ones.
 */
using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public interface ICheckInApprovalService
    {
        Task<PagedData<CheckInApprovalHistoryItem>> GetApprovalHistoryItems(ApprovalRequestFilters filters);
        Task<CheckInApprovalRequestDetail> GetApprovalRequestDetailAsync(int headRequestId);
        Task CreateApprovalRequestAsync(int timeEntryPointId);
        /// <summary>
        /// Unlike CreateApprovalRequestAsync, this returns an int and takes the week's start and
        /// end.
        /// </summary>
        Task<int> CreateOvertimeApprovalRequestAsync(int timeEntryPointId, DateTime weekStart, DateTime weekEnd);
        Task<bool> ApproveTimeEntryPointAsync(int[] ids);
        Task<bool> DeclineTimeEntryPointAsync(int[] ids);
        Task<bool> ApproveChildRequestAsync(int childRequestId);
        Task<bool> DeclineChildRequestAsync(int childRequestId);
        Task SendApprovalNotificationMessageAsync(int[] requestIds);
        Task SendAllPendingDailyApprovalRequestsAsync();
        Task SendAllPendingWeeklyOvertimeApprovalRequestsAsync();
        Task SendOvertimeApprovalRequestAsync(int headRequestId);
        string GetPortalUrl();
    }
}
