/*
 * Approves one pending child check-in request as the current user, then marks its group head
 * approved once no sibling child is still pending; children carry a time entry point, heads do
 * not.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class CheckInApprovalService : ICheckInApprovalService
    {
        public async Task<bool> SupervisorApproveAsync(int childRequestId)
        {
            await using var db = this._dbFactory.Create();
            {
                var childRequest = await db.CheckInApprovalRequests
                    .FirstOrDefaultAsync(x => x.Id == childRequestId && x.TimeEntryPointId != null && x.Status == "Pending");

                // Unknown ids, non-pending rows and head rows all return false.
                if (childRequest == null) return false;

                childRequest.Status = "Approved";
                childRequest.ApprovedById = this._callContext.User.UserId;
                childRequest.ApprovalDate = DateTime.Now;
                childRequest.UpdatedAt = DateTime.Now;

                // Daily group wins; with neither id, only the child is updated.
                var headRequestId = childRequest.DailyGroupId ?? childRequest.WeeklyGroupId;

                // Saved first because the pending check below queries the database, which would
                // otherwise still count this child.
                await db.SaveChangesAsync();

                if (headRequestId.HasValue)
                {
                    var pendingCount = await db.CheckInApprovalRequests
                        .Where(x => (x.DailyGroupId == headRequestId || x.WeeklyGroupId == headRequestId) && x.TimeEntryPointId != null && x.Status == "Pending")
                        .AnyAsync();

                    if (!pendingCount)
                    {
                        // Bulk update sets only the head's Status, not its approver or dates.
                        await db.CheckInApprovalRequests
                            .Where(x => x.Id == headRequestId && x.TimeEntryPointId == null)
                            .ExecuteUpdateAsync(x => x.SetProperty(h => h.Status, "Approved"));
                    }
                }

                return true;
            }
        }
    }
}
