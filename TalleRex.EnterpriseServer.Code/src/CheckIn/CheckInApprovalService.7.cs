/*
 * Reads check-in approval requests that belong to no daily or weekly group, and records approvals
 * or rejections, including on the head request of grouped requests. GetPendingCheckInApprovals
 * loads ungrouped requests, keeps those linked to a known customer and attaches account names and
 * decrypted company names. ApproveCheckInRequests and RejectCheckInRequests split the given ids by
 * whether a row has a head request and write the status straight to the database with
 * ExecuteUpdateAsync. Grouped ids then go to SetGroupHeadRequestStatus. Both methods end by
 * returning the string from GenerateEmailMessageForCheckInApprovals.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.CheckIn;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class CheckInApprovalService : ICheckInApprovalService
    {
        /// <summary>
        /// Requests need a time entry point and are ordered by that point's date; Username falls
        /// back to the account's principal name when the display name is null.
        /// </summary>
        public async Task<List<CMsg>> GetPendingCheckInApprovals()
        {
            using var db = new EnterpriseServerContext();
            var allCustomerIds = Customer.GetAllCustomerIds();
            // The customer filter below runs in memory after ToListAsync, so every ungrouped
            // request is loaded first.
            var raw = await db.CheckInApprovalRequests
                .Include(x => x.TimeEntryPoint)
                    .ThenInclude(x => x.TimeEntry)
                        .ThenInclude(x => x.Account)
                .Include(x => x.TimeEntryPoint)
                    .ThenInclude(x => x.TimeEntryLinks)
                .Where(x => x.DailyGroupId == null && x.WeeklyGroupId == null)
                .Where(x => x.TimeEntryPointId != null)
                .OrderBy(x => x.TimeEntryPoint.Date)
                .Select(x => new
                {
                    Request = x,
                    Username = x.TimeEntryPoint.TimeEntry.Account.DisplayName != null ? x.TimeEntryPoint.TimeEntry.Account.DisplayName : x.TimeEntryPoint.TimeEntry.Account.UserPrincipalName,
                    Email = x.TimeEntryPoint.TimeEntry.Account.UserPrincipalName,
                    AccountId = x.TimeEntryPoint.TimeEntry.AccountId,
                    CustomerIds = x.TimeEntryPoint.TimeEntryLinks.Where(l => l.Type == (byte)TimeEntryLinkType.Customer).Select(l => l.Value).ToList()
                })
                .ToListAsync();

            // Filter by users in allCustomerIds
            raw = raw.Where(x => x.CustomerIds.Any(id => allCustomerIds.Contains(id.Value))).ToList();

            // Resolve all involved customer names
            var customerNames = await db.Users
                .Where(x => allCustomerIds.Contains(x.UserID))
                .Select(x => new { x.UserID, CompanyName = EnterpriseServerContext.CYNEDEXDecryptString(x.CompanyName) })
                .ToListAsync();

            // Pick the first matching involved customer as "Customer"
            return raw.Select(x =>
            {
                // customerNames has no ordering, so with several linked customers CustomerName is
                // the first match in the order the Users query returned rows.
                // CommaSeparatedCustomerNames joins all distinct matches: names "A", "B", "A" give
                // "A, B", and no match gives an empty string.
                var involvedCustomer = customerNames.FirstOrDefault(c => x.CustomerIds.Contains(c.UserID));
                return new CMsg
                {
                    Request = x.Request,
                    Username = x.Username,
                    Email = x.Email,
                    AccountId = x.AccountId,
                    CustomerIds = x.CustomerIds,
                    CustomerName = involvedCustomer?.CompanyName ?? string.Empty,
                    CommaSeparatedCustomerNames = customerNames.Where(c => x.CustomerIds.Contains(c.UserID)).Select(c => c.CompanyName).Distinct().Aggregate("", (a, b) => string.IsNullOrEmpty(a) ? b : a + ", " + b)
                };
            }).ToList();
        }

        /// <summary>
        /// Ids whose row has a null HeadRequestId are updated alone, and every other id goes to
        /// alreadyGroupedIds, including ids with no matching row. Both sets get the same status,
        /// approver and dates; only the grouped set also moves its heads.
        /// </summary>
        public async Task<string> ApproveCheckInRequests(int[] ids)
        {
            using var db = new EnterpriseServerContext();

            // Split into standalone daily/weekly vs already-grouped
            var standaloneIds = await db.CheckInApprovalRequests
                .Where(x => ids.Contains(x.Id) && x.HeadRequestId == null)
                .Select(x => x.Id)
                .ToArrayAsync();
            // Except also drops duplicates: ids [4, 7, 7], where only 7 has a head, give
            // standaloneIds [4] and alreadyGroupedIds [7].
            var alreadyGroupedIds = ids.Except(standaloneIds).ToArray();

            // Standalone requests: set their own status + approved by
            if (standaloneIds.Length > 0)
                await db.CheckInApprovalRequests
                    .Where(x => standaloneIds.Contains(x.Id))
                    .ExecuteUpdateAsync(x => x
                        .SetProperty(x => x.Status, "Approved")
                        .SetProperty(x => x.ApprovedById, _userContext.User.UserId)
                        .SetProperty(x => x.ApprovalDate, DateTime.Now)
                        .SetProperty(x => x.UpdatedAt, DateTime.Now));

            // Grouped requests: set their own status, then update their heads
            if (alreadyGroupedIds.Length > 0)
            {
                await db.CheckInApprovalRequests
                    .Where(x => alreadyGroupedIds.Contains(x.Id))
                    .ExecuteUpdateAsync(x => x
                        .SetProperty(x => x.Status, "Approved")
                        .SetProperty(x => x.ApprovedById, _userContext.User.UserId)
                        .SetProperty(x => x.ApprovalDate, DateTime.Now)
                        .SetProperty(x => x.UpdatedAt, DateTime.Now));
                // ExecuteUpdateAsync has already written the children without SaveChanges, so the
                // separate context opened by SetGroupHeadRequestStatus reads current rows.
                await SetGroupHeadRequestStatus(alreadyGroupedIds, "Approved");
            }

            // Receives the original ids array, duplicates and both sets included.
            return await GenerateEmailMessageForCheckInApprovals(ids, false, "Approved");
        }

        /// <summary>
        /// Follows the same split as ApproveCheckInRequests, but the status is "Rejected" and
        /// rejectionComment is stored on each given row. ApprovedById and ApprovalDate hold the
        /// rejecting user and time.
        /// </summary>
        public async Task<string> RejectCheckInRequests(int[] ids, string rejectionComment)
        {
            using var db = new EnterpriseServerContext();

            var standaloneIds = await db.CheckInApprovalRequests
                .Where(x => ids.Contains(x.Id) && x.HeadRequestId == null)
                .Select(x => x.Id)
                .ToArrayAsync();
            var alreadyGroupedIds = ids.Except(standaloneIds).ToArray();

            if (standaloneIds.Length > 0)
                await db.CheckInApprovalRequests
                    .Where(x => standaloneIds.Contains(x.Id))
                    .ExecuteUpdateAsync(x => x
                        .SetProperty(x => x.Status, "Rejected")
                        .SetProperty(x => x.ApprovedById, _userContext.User.UserId)
                        .SetProperty(x => x.ApprovalDate, DateTime.Now)
                        .SetProperty(x => x.RejectionComment, rejectionComment)
                        .SetProperty(x => x.UpdatedAt, DateTime.Now));

            if (alreadyGroupedIds.Length > 0)
            {
                await db.CheckInApprovalRequests
                    .Where(x => alreadyGroupedIds.Contains(x.Id))
                    .ExecuteUpdateAsync(x => x
                        .SetProperty(x => x.Status, "Rejected")
                        .SetProperty(x => x.ApprovedById, _userContext.User.UserId)
                        .SetProperty(x => x.ApprovalDate, DateTime.Now)
                        .SetProperty(x => x.RejectionComment, rejectionComment)
                        .SetProperty(x => x.UpdatedAt, DateTime.Now));
                // The head gets status, approver and dates here but not the rejection comment.
                await SetGroupHeadRequestStatus(alreadyGroupedIds, "Rejected");
            }

            return await GenerateEmailMessageForCheckInApprovals(ids, true, "Rejected", rejectionComment);
        }

        /// <summary>
        /// Sets the status of the head request of each given request.
        /// </summary>
        private async Task SetGroupHeadRequestStatus(int[] ids, string newHeadStatus)
        {
            using var db = new EnterpriseServerContext();
            // Re-reading the ids drops any that have no row.
            var childRequestIds = await db.CheckInApprovalRequests
                .Where(x => ids.Contains(x.Id))
                .Select(x => x.Id)
                .ToListAsync();

            // Collect all head request ids whose status must flip
            var headIdsForThisBatch = new List<int>();

            foreach (var childRequestId in childRequestIds)
            {
                // One query per child; a child without HeadRequestId resolves to its own Id and
                // acts as its own head.
                var headId = await db.CheckInApprovalRequests
                    .Where(x => x.Id == childRequestId)
                    .Select(x => x.HeadRequestId ?? x.Id)
                    .FirstOrDefaultAsync();
                // For a missing row, FirstOrDefaultAsync yields the int default 0, and that id is
                // skipped.
                if (headId == 0) continue;
                headIdsForThisBatch.Add(headId);
            }

            // Children 5 and 6 under head 2 give [2, 2]; Distinct leaves [2], so the head is
            // written once.
            headIdsForThisBatch = headIdsForThisBatch.Distinct().ToList();

            // Head -> newHeadStatus
            foreach (var headId in headIdsForThisBatch)
            {
                var headEntity = await db.CheckInApprovalRequests.FirstAsync(x => x.Id == headId);

                // A head already in newHeadStatus is left untouched and keeps its earlier approver
                // and approval date.
                if (headEntity.Status != newHeadStatus)
                {
                    await db.CheckInApprovalRequests
                        .Where(x => x.Id == headId)
                        .ExecuteUpdateAsync(setters => setters
                            .SetProperty(x => x.Status, newHeadStatus)
                            .SetProperty(x => x.ApprovedById, _userContext.User.UserId)
                            .SetProperty(x => x.ApprovalDate, DateTime.Now)
                            .SetProperty(x => x.UpdatedAt, DateTime.Now));
                }
            }
        }
    }
}
