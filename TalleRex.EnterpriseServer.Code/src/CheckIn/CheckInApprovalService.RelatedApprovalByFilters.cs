/*
 * Collects the distinct daily and weekly group ids of check-in approval requests in either pending
 * status, optionally narrowed by a case-insensitive substring match on the account's display name
 * and/or principal name. The status filter and projection form the database query; the name
 * filters run in memory afterwards.
 */
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Newtonsoft.Json;




namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInApprovalService : ICheckInApprovalService
    {

        public List<int>? GetRelatedCheckInApprovalByFilters(ApprovalRequestFilters filters)
        {
            // The context is disposed when the method returns, so the query must be materialized
            // by the ToList below first.
            using var db = new EnterpriseServerContext();

            var childRequestsQuery = db.CheckInApprovalRequests.Where(x =>
                (x.Status == "PendingApprovals" || x.Status == "PendingApprovalsSuccess"));

            // AsEnumerable means every later Where runs in memory over all pending rows.
            var filteredChildIds = childRequestsQuery.Select(x => new
                {
                    x.DailyGroupId,
                    x.WeeklyGroupId,
                    DisplayName = !string.IsNullOrEmpty(x.TimeEntryPoint.TimeEntry.Account.DisplayName) ? x.TimeEntryPoint.TimeEntry.Account.DisplayName : string.Empty,
                    Email = !string.IsNullOrEmpty(x.TimeEntryPoint.TimeEntry.Account.UserPrincipalName) ? x.TimeEntryPoint.TimeEntry.Account.UserPrincipalName : string.Empty
                }).AsEnumerable();

            // Aplicar filtros de username y email
            if (!string.IsNullOrEmpty(filters.Username) && !string.IsNullOrEmpty(filters.Email))
            {
                var usernameLower = filters.Username.ToLower();
                var emailLower = filters.Email.ToLower();

                // With both filters given, a row passes if either one matches. For example,
                // username "ana" also keeps a row whose email alone contains the email text.
                filteredChildIds = filteredChildIds.Where(x =>
                    (!string.IsNullOrEmpty(x.DisplayName) && x.DisplayName.ToLower().Contains(usernameLower)) ||
                    (!string.IsNullOrEmpty(x.Email) && x.Email.ToLower().Contains(emailLower)));
            }
            else if (!string.IsNullOrEmpty(filters.Username))
            {
                var usernameLower = filters.Username.ToLower();

                filteredChildIds = filteredChildIds.Where(x =>
                    !string.IsNullOrEmpty(x.DisplayName) && x.DisplayName.ToLower().Contains(usernameLower));
            }
            else if (!string.IsNullOrEmpty(filters.Email))
            {
                var emailLower = filters.Email.ToLower();

                filteredChildIds = filteredChildIds.Where(x =>
                    !string.IsNullOrEmpty(x.Email) && x.Email.ToLower().Contains(emailLower));
            }

            // Each row yields up to two ids and nulls are dropped. For example, rows (5, 9) and
            // (5, null) give [5, 9].
            var relatedGroupIds = filteredChildIds.SelectMany(x => new[] { x.DailyGroupId, x.WeeklyGroupId })
                .Where(id => id.HasValue)
                .Select(id => id!.Value).Distinct().ToList();

            return relatedGroupIds;
        }
    }
