/*
 * Builds the detail view of one check-in approval request. It combines a head request, which has
 * no time entry point, with the child requests whose DailyGroupId or WeeklyGroupId equals the
 * head's id. Child rows, account names and customer company names are read inside db.OpenCryptoKey
 * and passed through EnterpriseServerContext.CYNEDEXDecryptString. The results become an hours
 * range, the approver's name, a flat list of entry points and a seven-day window of day summaries
 * whose hours come from _hoursCalculationService. One context created at the start serves every
 * query and helper call, and the method returns null when either the head or its children are
 * missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class CheckInApprovalService : ICheckInApprovalService
    {
        /// <summary>
        /// headRequestId is matched twice: against the head's own Id, and against the DailyGroupId
        /// or WeeklyGroupId of its children.
        /// </summary>
        public async Task<CheckInApprovalRequestDetail?> GetApprovalRequestDetailAsync(int headRequestId)
        {
            // The context is disposed when the method returns, so every helper that receives db
            // must finish its work before then.
            await using var db = _dbContext.Create();

            var query = db.CheckInApprovalRequests
                .Where(x => x.Id == headRequestId && x.TimeEntryPointId == null)
                .Include(x => x.ApprovedBy);

            var heads = GetHeadRequests(db, query);
            // Returns null when no row has this id with a null TimeEntryPointId, for example when
            // the id belongs to a child request.
            if (!heads.Any())
                return null;

            var head = heads.First();

            // ToList runs inside the delegate passed to OpenCryptoKey, so the decrypting
            // projection executes there rather than after the delegate returns.
            var unified = db.OpenCryptoKey(() =>
            {
                var pendingRequests = db.CheckInApprovalRequests
                            .Where(x => x.DailyGroupId == headRequestId || x.WeeklyGroupId == headRequestId)
                            .Where(x => x.TimeEntryPointId != null)
                            .Include(x => x.TimeEntryPoint)
                                .ThenInclude(x => x.TimeEntry)
                                    .ThenInclude(x => x.Account)
                            .Include(x => x.TimeEntryPoint)
                                .ThenInclude(x => x.TimeEntryLinks)
                            .OrderBy(x => x.TimeEntryPoint.Date)
                            .Select(x => new
                            {
                                Request = x,
                                Username = !string.IsNullOrEmpty(x.TimeEntryPoint.TimeEntry.Account.DisplayName)
                                    ? EnterpriseServerContext.CYNEDEXDecryptString(x.TimeEntryPoint.TimeEntry.Account.DisplayName)
                                    : string.Empty,
                                Email = !string.IsNullOrEmpty(x.TimeEntryPoint.TimeEntry.Account.UserPrincipalName)
                                        ? EnterpriseServerContext.CYNEDEXDecryptString(x.TimeEntryPoint.TimeEntry.Account.UserPrincipalName)
                                        : string.Empty,
                                AccountId = x.TimeEntryPoint.TimeEntry.AccountId,
                                CustomerIds = x.TimeEntryPoint.TimeEntryLinks
                                        .Where(l => l.Type == (int)TimeEntryLinkType.CustomerId)
                                        .Select(l => l.Value)
                                        .ToList()
                            }).ToList();
                return pendingRequests;
            });

            // A head with no children yields null rather than an empty detail.
            if (!unified.Any())
                return null;

            // Hours range
            double? hoursFrom;
            double? hoursTo;

            // For overtime requests, hoursFrom is the overtime already approved and hoursTo is the
            // second value from CalculateOvertimeHours. The first value is discarded.
            if (head.RequestType == (int)CheckInApprovalRequestType.Overtime)
            {
                var (_, hoursToOT) = CalculateOvertimeHours(db, head);
                var approvedOTHours = CalculateApprovedOvertimeHours(db, head);
                hoursFrom = approvedOTHours;
                hoursTo = hoursToOT;
            }
            else
            {
                (hoursFrom, hoursTo) = _hoursCalculationService.CalculateHoursRange(db, head);
            }

            var approvedBy = string.Empty;
            if (head.ApprovedBy != null)
            {
                var firstName = head.ApprovedBy.FirstName ?? string.Empty;
                var lastName = head.ApprovedBy.LastName ?? string.Empty;
                // Trim removes the joining space when one name part is missing: a first name of
                // "Ana" with a null last name gives "Ana".
                approvedBy = $"{firstName} {lastName}".Trim();
            }

            // Resolve customer names
            var allCustomerIds = unified
                .SelectMany(x => x.CustomerIds)
                .Where(id => id.HasValue)
                .Select(id => id.Value)
                .Distinct()
                .ToList();

            var customerNameMap = new Dictionary<int, string>();
            // The user query is skipped when no child has a CustomerId link. The indexer
            // assignment below lets a repeated UserID overwrite instead of throwing.
            if (allCustomerIds.Any())
            {
                var resolved = db.OpenCryptoKey(() => db.Users
                    .Where(x => allCustomerIds.Contains(x.UserID))
                    .Select(x => new
                    {
                        x.UserID,
                        CompanyName = EnterpriseServerContext.CYNEDEXDecryptString(x.CompanyName)
                    })
                    .ToList());

                foreach (var c in resolved)
                    customerNameMap[c.UserID] = c.CompanyName;
            }

            // Build entry points list
            var entryPoints = new List<CheckInApprovalRequestEntryPoint>();
            foreach (var item in unified)
            {
                var ep = item.Request.TimeEntryPoint;
                if (ep == null) continue;

                // Only the first CustomerId link counts, in the order the links were loaded. If it
                // is null or has no matching user, CustomerName stays null.
                var primaryCustomerId = item.CustomerIds.FirstOrDefault();
                var customerName = primaryCustomerId.HasValue && customerNameMap.TryGetValue(primaryCustomerId.Value, out var cn)
                    ? cn : null;

                // TicketId link values are kept as strings, and every such link on the entry point
                // is included.
                var tickets = ep.TimeEntryLinks
                    .Where(x => x.Type == (int)TimeEntryLinkType.TicketId)
                    .Select(x => x.Value.ToString())
                    .ToList();

                entryPoints.Add(new CheckInApprovalRequestEntryPoint
                {
                    Id = ep.Id,
                    Date = ep.Date,
                    Type = ((TimeEntryPointType)ep.Type).ToString(),
                    Site = ((TimeEntrySite)ep.Site).ToString(),
                    Comment = ep.Comment ?? string.Empty,
                    CustomerId = primaryCustomerId,
                    CustomerName = customerName,
                    Tickets = tickets
                });
            }

            // Children are ordered by entry point date, so the earliest one supplies the username,
            // email and account id for the whole detail.
            var representative = unified.First();

            // Build day summaries for 7-day window
            var daySummaries = new List<CheckInApprovalDaySummary>();
            double weeklyTotal = 0;
            double overtimeTotal = 0;

            DateTime rangeStart2;
            DateTime rangeEnd2;

            if (head.WeekRangeStart.HasValue && head.WeekRangeEnd.HasValue)
            {
                rangeStart2 = head.WeekRangeStart.Value.Date;
                rangeEnd2 = head.WeekRangeEnd.Value.Date;
                // An explicit week range longer than seven days is cut to start plus six days. An
                // end ten days after the start becomes start + 6.
                if ((rangeEnd2 - rangeStart2).Days > 6)
                    rangeEnd2 = rangeStart2.AddDays(6);
            }
            else
            {
                var entryPointDates = entryPoints.Select(e => e.Date.Date).Distinct().OrderBy(d => d).ToList();
                if (entryPointDates.Any())
                {
                    var firstDate = entryPointDates.First();
                    // Maps DayOfWeek to days since Monday. Sunday (0) gives (0-1+7)%7 = 6 and
                    // Wednesday (3) gives 2, so the window starts on the Monday of the first
                    // entry's week.
                    var isoMondayOffset = ((int)firstDate.DayOfWeek - 1 + 7) % 7;
                    rangeStart2 = firstDate.AddDays(-isoMondayOffset);
                    rangeEnd2 = rangeStart2.AddDays(6);
                }
                else
                {
                    // Falls back to a window starting today when no entry point dates exist.
                    rangeStart2 = DateTime.Today;
                    rangeEnd2 = rangeStart2.AddDays(6);
                }
            }

            var accountId = representative.AccountId;
            // Without a positive account id, no day summaries are built and both totals stay zero.
            if (accountId > 0)
            {
                var dailyBreakdown = _hoursCalculationService.CalculateDailyHoursBreakdown(db, accountId, rangeStart2, rangeEnd2);

                // Group entry points by date
                var epByDate = entryPoints
                    .GroupBy(e => e.Date.Date)
                    .ToDictionary(g => g.Key, g => g.ToList());

                // Group unified items by entry point date
                var reqByDate = unified
                    .Where(x => x.Request.TimeEntryPoint != null)
                    .GroupBy(x => x.Request.TimeEntryPoint!.Date.Date)
                    .ToDictionary(g => g.Key, g => g.ToList());

                for (var d = rangeStart2; d <= rangeEnd2; d = d.AddDays(1))
                {
                    // Days missing from the breakdown count as zero hours but still get a summary.
                    var hours = dailyBreakdown.TryGetValue(d, out var h) ? h : 0;
                    weeklyTotal += hours;

                    var hasPending = reqByDate.TryGetValue(d, out var dReqs) &&
                        dReqs.Any(r => r.Request.Status == "Pending");

                    // Status precedence: any Pending request makes the day Pending. Otherwise the
                    // day is Approved only if all of its requests are Approved, and any other mix
                    // gives Declined. A day with no requests is Approved when it has hours and
                    // empty otherwise.
                    string? dayStatus;
                    if (hasPending)
                        dayStatus = "Pending";
                    else if (dReqs is not null && dReqs.Any())
                        dayStatus = dReqs.All(r => r.Request.Status == "Approved") ? "Approved" : "Declined";
                    else
                        dayStatus = hours > 0 ? "Approved" : string.Empty;

                    var eps = epByDate.TryGetValue(d, out var e) ? e : new List<CheckInApprovalRequestEntryPoint>();

                    daySummaries.Add(new CheckInApprovalDaySummary
                    {
                        Date = d,
                        DayOfWeek = d.DayOfWeek,
                        TotalHours = hours,
                        HasPendingApproval = hasPending,
                        Status = dayStatus,
                        EntryCount = eps.Count,
                        EntryPoints = eps
                    });
                }

                // Overtime is the window total above 40 hours, computed before weeklyTotal is
                // rounded: 43.25 gives 3.25, and 38 gives 0.
                overtimeTotal = Math.Max(0, Math.Round(weeklyTotal - 40, 2));
            }

            weeklyTotal = Math.Round(weeklyTotal, 2);

            // Date carries the head's CreatedAt, while the week range is the window actually
            // computed above.
            return new CheckInApprovalRequestDetail
            {
                Id = head.Id,
                Username = representative.Username,
                Email = representative.Email,
                RequestType = (CheckInApprovalRequestType)head.RequestType,
                Status = head.Status,
                Date = head.CreatedAt,
                UpdatedAt = head.UpdatedAt,
                ApprovedDate = head.ApprovalDate,
                ApprovedBy = approvedBy,
                HoursFrom = hoursFrom,
                HoursTo = hoursTo,
                WeekRangeStart = rangeStart2,
                WeekRangeEnd = rangeEnd2,
                DaySummaries = daySummaries,
                FinalWeeklyTotal = weeklyTotal,
                OvertimeTotal = overtimeTotal,
                EntryPoints = entryPoints
            };
        }
    }
}
