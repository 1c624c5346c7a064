/*
 * Reads check-in approval requests for review. GetCheckinReviewDetails loads the child requests
 * under one head request, decrypting editor and account names and email in the projection, and
 * attaches the decrypted record of the user on the first child. The two listing methods return the
 * calling user's customer's weekly review head requests, optionally limited to the user ids from
 * GetManagersForUser, newest first. The action variant also takes rejected heads and attaches each
 * head's child timesheet requests. All work inside the EnterpriseServerContext callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class CheckInApprovalService : ICheckInApprovalService
    {
        public DecryptedRequestData GetCheckinReviewDetails(int headRequestId)
        {
            return this.EnterpriseServerContext((db, stats) =>
            {
                // A request belongs to the head when either its DailyGroupId or WeeklyGroupId
                // equals the id, and only requests tied to a time entry point are kept. Ordering
                // by the point's date gives a chronological list. Each name or email is passed to
                // CYNEDEXDecryptString only when non-empty; otherwise it becomes string.Empty.
                var childRequests = db.CheckInApprovalRequests
                    .Where(x => (x.DailyGroupId == headRequestId || x.WeeklyGroupId == headRequestId) && x.TimeEntryPointId != null)
                    .Include(x => x.TimeEntryPoint).ThenInclude(x => x.TimeEntry).ThenInclude(x => x.Account)
                    .Include(x => x.TimeEntryPoint).ThenInclude(x => x.TimeEntryLinks)
                    .Include(x => x.TimeEntryPoint).ThenInclude(x => x.Editor)
                    .OrderBy(x => x.TimeEntryPoint.Date)
                    .Select(x => new DecryptedChildRequestData()
                    {
                        Request = x,
                        AccountId = x.TimeEntryPoint.TimeEntry.AccountId,
                        UserFirstName = !string.IsNullOrEmpty(x.TimeEntryPoint.Editor.FirstName) ? db.CYNEDEXDecryptString(x.TimeEntryPoint.Editor.FirstName) : string.Empty,
                        UserLastName = !string.IsNullOrEmpty(x.TimeEntryPoint.Editor.LastName) ? db.CYNEDEXDecryptString(x.TimeEntryPoint.Editor.LastName) : string.Empty,
                        UserEmail = !string.IsNullOrEmpty(x.TimeEntryPoint.TimeEntry.Account.UserPrincipalName) ? db.CYNEDEXDecryptString(x.TimeEntryPoint.TimeEntry.Account.UserPrincipalName) : string.Empty,
                        TimeEntryPoint = x.TimeEntryPoint
                    })
                    .ToList();

                // The user id comes from the first child only. With no children it is null, no
                // user lookup runs, and the result has Users null and an empty
                // CustomerApprovalRequests list.
                int? customerId = childRequests.FirstOrDefault()?.Request.UserId;
                // Stored names and email are run through CYNEDEXDecryptString again when copied
                // into the new entity, with empty values kept as string.Empty.
                var encryptedUser = customerId == null ? null : db.UsersDecrypted.FirstOrDefault(x => x.UserID == customerId.Value);
                var userData = new DecryptedRequestData()
                {
                    Users = encryptedUser == null ? null : new UsersDecryptedEntity()
                    {
                        UserID = encryptedUser.UserID,
                        UserFirstName = !string.IsNullOrEmpty(encryptedUser.UserFirstName) ? db.CYNEDEXDecryptString(encryptedUser.UserFirstName) : string.Empty,
                        UserLastName = !string.IsNullOrEmpty(encryptedUser.UserLastName) ? db.CYNEDEXDecryptString(encryptedUser.UserLastName) : string.Empty,
                        UserEmail = !string.IsNullOrEmpty(encryptedUser.UserEmail) ? db.CYNEDEXDecryptString(encryptedUser.UserEmail) : string.Empty
                    },
                    CustomerApprovalRequests = childRequests
                };

                return userData;
            });
        }

        public DecryptedRequestData GetAllPendingCheckinRequests()
        {
            return this.EnterpriseServerContext((db, stats) =>
            {
                // When this returns null or an empty list, no user filter is added below, so every
                // matching request for the customer is listed.
                var authorizers = this.GetManagersForUser();
                var encryptedUser = db.UsersDecrypted
                    .FirstOrDefault(x => x.UserID == this.securityContext.User.UserId);

                // The customer id of the caller's own user record scopes the query to that
                // customer's requests.
                int customerId = encryptedUser.CustomerID;

                // Head requests are the ones without a TimeEntryPointId. Status and Type are
                // compared with exact string literals, so stored values must match them exactly.
                var query = db.CheckInApprovalRequests
                    .Where(x => x.CustomerId == customerId && x.Status == "Pending" && x.Type == "Weekly Review" && x.TimeEntryPointId == null);

                if (authorizers != null && authorizers.Any())
                {
                    query = query.Where(x => authorizers.Contains(x.UserId));
                }

                var childRequests = query
                    .OrderByDescending(x => x.CreateDate)
                    .ToList();

                var userData = new DecryptedRequestData()
                {
                    CustomerApprovalRequests = childRequests
                };

                return userData;
            });
        }

        public DecryptedRequestData GetAllPendingActionRequests()
        {
            return this.EnterpriseServerContext((db, stats) =>
            {
                var authorizers = this.GetManagersForUser();
                var encryptedUser = db.UsersDecrypted
                    .FirstOrDefault(x => x.UserID == this.securityContext.User.UserId);

                int customerId = encryptedUser.CustomerID;

                // Same filter as the pending listing, except rejected heads are included so they
                // still show up for action.
                var query = db.CheckInApprovalRequests
                    .Where(x => x.CustomerId == customerId && (x.Status == "Pending" || x.Status == "Rejected") && x.Type == "Weekly Review" && x.TimeEntryPointId == null);

                if (authorizers != null && authorizers.Any())
                {
                    query = query.Where(x => authorizers.Contains(x.UserId));
                }

                var childRequests = query
                    .OrderByDescending(x => x.CreateDate)
                    .ToList();

                // Children point to their head through WeeklyGroupId, so the head ids are the
                // lookup keys.
                var groupIds = childRequests.Select(g => g.Id).ToList();
                // Rows are loaded untracked and grouped in memory after ToList. The cast is safe
                // because null WeeklyGroupId rows are filtered out first. Example: heads 5 and 9
                // with children of WeeklyGroupId 5, 5 and 9 give {5: two rows, 9: one row}.
                var allChildTimesheetRequests = db.CheckInApprovalRequests
                    .AsNoTracking()
                    .Where(x => x.WeeklyGroupId != null && groupIds.Contains((int)x.WeeklyGroupId)
                             && x.TimeEntryPointId != null && x.UserId != null && x.CustomerId != null)
                    .ToList()
                    .GroupBy(x => (int)x.WeeklyGroupId)
                    .ToDictionary(g => g.Key, g => (IReadOnlyList<CheckInApprovalRequestsEntity>)g.ToList());

                // A head with no children gets an empty array rather than null, so callers can
                // enumerate ChildRequests directly.
                var detailRequests = childRequests
                    .Select(x => new GroupedCheckinReviewRequestData
                    {
                        PrimaryRequest = x,
                        ChildRequests = allChildTimesheetRequests.TryGetValue(x.Id, out var kids) ? kids : Array.Empty<CheckInApprovalRequestsEntity>()
                    })
                    .ToList();

                // The flat head list and the grouped view are both returned, in the same
                // newest-first order.
                var userData = new DecryptedRequestData()
                {
                    CustomerApprovalRequests = childRequests,
                    GroupedCheckinReviewRequestData = detailRequests
                };

                return userData;
            });
        }
    }
}
