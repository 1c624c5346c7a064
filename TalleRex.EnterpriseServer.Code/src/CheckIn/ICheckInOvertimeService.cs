/*
 * Declares two overtime hooks: one for a time entry and its check-out point, one for a check-in
 * point.
 */
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public interface ICheckInOvertimeService
    {
        Task HandlePendingApprovalAndOvertimeRequests(int timeEntryId, int checkOutPointId, DateTimeOffset date);
        Task HandleOvertimeCheckOnCheckIn(int checkInPointId, DateTimeOffset checkInDate, bool calledFromEditMode);
    }
}
