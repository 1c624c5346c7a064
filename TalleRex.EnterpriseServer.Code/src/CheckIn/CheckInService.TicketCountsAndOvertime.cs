/*
 * Reads one account's time entry and fills ConnectWise member records in place with ticket id
 * lists, SLA scores and utilization rates. It also has private helpers for overtime hours and for
 * a two-row spreadsheet header. GetDefaultTimeEntry resolves the account through the security
 * helper and checks the date range before it queries. UpdateTicketCounts and UpdateUR each combine
 * several sources (the ConnectWise controller, the Azure index connector and the database) with
 * the caller's member objects. They report results only by setting properties on those members.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AngleSharp.Text;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using TalleRex.EnterpriseServer.Code.Mapper;
using Font = global::System.Drawing.Font;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class CheckInService : ICheckInService
    {
        public async Task<TimeEntry> GetDefaultTimeEntry(int? accountId, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            try
            {
                // The account id comes from the security helper rather than from the nullable
                // argument, so the query filters on that resolved value.
                var accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely(accountId);
                // The range check runs before the context is created, with 365 passed as its third
                // argument.
                _checkInSecurity.MakeSureDateRangeCorrect(startDate, endDate, 365);
                await using var db = _dbContextFactory.Create();
                // The query loads the editor, the points and each point's editor, links and
                // approval requests, and drops declined points through the filter extension.
                var timeEntry = await db.TimeEntries.Include(t => t.Editor)
                    .Include(t => t.TimeEntryPoints).ThenInclude(p => p.Editor)
                    .Include(t => t.TimeEntryPoints).ThenInclude(p => p.TimeEntryLinks)
                    .Include(t => t.TimeEntryPoints).ThenInclude(p => p.CheckInApprovalRequests)
                    .FilterDeclinedTimeEntryPointsQuery()
                    .Where(x => x.AccountId == accountIdSecurely && x.StartDate >= startDate && x.StartDate <= endDate)
                    .FirstOrDefaultAsync();

                return timeEntry.ToTimeEntry();
            }
            catch (Exception e)
            {
                // The error is logged under a task named "GetTimeEntries", and whatever WriteError
                // returns is thrown.
                using (_taskManager.StartTask("CHECK_IN", "GetTimeEntries", _securityContext.User.Identity?.Name))
                    throw _taskManager.WriteError(e);
            }
        }

        public async Task UpdateTicketCounts(IEnumerable<ConnectWiseSystemMember> members, DateTimeOffset dateFrom, DateTimeOffset dateTo, string? owner = null)
        {
            var employeesTicketsCounts = await _connectWiseController.GetEmployeeTicketCountsAsync(dateFrom, dateTo);
            var allTickets = await _azureIndexConnector
                .GetSlaTicketsDataAsync(dateFrom, dateTo, owner);
            // Builds a map from each resource name to the tickets listing it. A ticket whose
            // Resources is "x, y," is added under both "x" and "y", because parts are trimmed and
            // empty parts are dropped.
            var dictSla = (allTickets ?? [])
                .Where(ticket => ticket != null && !string.IsNullOrEmpty(ticket.Resources))
                .SelectMany(ticket => ticket.Resources.Split([","], StringSplitOptions.RemoveEmptyEntries)
                    .Select(resource => new { Ticket = ticket, Resource = resource.Trim() }))
                .Where(x => !string.IsNullOrEmpty(x.Resource))
                .GroupBy(x => x.Resource)
                .ToDictionary(g => g.Key, g => g.Select(x => x.Ticket).ToList());

            foreach (var member in members)
            {
                // SlaScore is set only when the member has at least one ticket. Otherwise the
                // member's existing score stays as it is.
                if (dictSla!.TryGetValue(member.Identifier, out var value) && value.Any())
                    member.SlaScore = value.CalculateSlaComplianceScore();

                // Each call fills one of four id lists. A member missing from a category keeps
                // whatever list it already had.
                UpdateMemberTicketCount(member.Identifier, employeesTicketsCounts.Opened, (tickets) => member.OpenedTicketsIds = tickets);
                UpdateMemberTicketCount(member.Identifier, employeesTicketsCounts.Scheduled48h, (tickets) => member.Scheduled48hTicketsIds = tickets);
                UpdateMemberTicketCount(member.Identifier, employeesTicketsCounts.ScheduledOver48h, (tickets) => member.ScheduledOver48hTicketsIds = tickets);
                UpdateMemberTicketCount(member.Identifier, employeesTicketsCounts.Resolved, (tickets) => member.ResolvedTicketsIds = tickets);
            }
        }


        /// <summary>
        /// The setter runs only when the member key exists, so an absent key never clears the
        /// target property.
        /// </summary>
        private static void UpdateMemberTicketCount(string member, IDictionary<string, List<int>> ticketCounts, Action<List<int>> updateAction)
        {
            if (ticketCounts.TryGetValue(member, out var tickets))
            {
                updateAction(tickets);
            }
        }

        public async Task UpdateUR(IEnumerable<ConnectWiseSystemMember> members, DateTimeOffset dateFrom,
            DateTimeOffset dateTo)
        {
            try
            {
                using (_taskManager.StartTask("CHECK_IN", "GetTimeEntries", _securityContext.User.Identity?.Name))
                {
                    var dbTimeEntries = await GetTotalTimeEntriesByPeriod(dateFrom, dateTo);
                    // Database entries are flattened and regrouped by AccountId. A null result
                    // becomes an empty map.
                    var portalTimeEntriesByAccountId = dbTimeEntries?.SelectMany(x => x.Value)
                                                            .GroupBy(x => x.AccountId)
                                                            .ToDictionary(g => g.Key, g => g.ToList())
                                                        ?? new Dictionary<int, List<TimeEntry>>();

                    // One tick is taken off dateTo, so the ConnectWise query ends just before
                    // dateTo.
                    var endDateToChange = dateTo.AddTicks(-1);
                    // Entries with these work types are removed before totals are summed. The
                    // match is ordinal, so case must be exact.
                    string[] ptoWorkTypes = { "Personal", "Vacation", "Holiday" };

                    // The ConnectWise time entries are fetched once for every member, with a null
                    // first argument, and then filtered per member by Identifier.
                    var member = (await _connectWiseController.GetConnectWiseApiClient().GetTimeEntries(null, dateFrom, endDateToChange))?
                        .Where(x => !ptoWorkTypes.Contains(x.WorkType, StringComparison.Ordinal)).ToList() 
                                ?? new List<ConnectWiseApiTicketTimeEntry>();

                    foreach (var memberInfo in members)
                    {
                        try
                        {
                            // A null database result is replaced with an empty collection before
                            // GetPortalTimeEntries is called on it.
                            dbTimeEntries ??= [];
                            var items = dbTimeEntries.GetPortalTimeEntries(portalTimeEntriesByAccountId, memberInfo.AccountId, memberInfo.Email)
                                        ?? [];
                            var cwItems = member.Where(x => x.Identifier == memberInfo.Identifier);
                            
                            var totalPortal = items.Sum(t => t.GetHoursWithoutLunch(dateFrom, dateTo));
                            
                            var totalCW = cwItems.Sum(t => t.GetHours());
                            var enableCalculateUR = false;
                            try
                            {
                                // A null AccountId is passed as 0.
                                var smuId = _userController.GetLinkedPeerIdByOrgUserAccountId(memberInfo.AccountId ?? 0);
                                if (smuId != null)
                                {
                                    var settings = _userController.GetUserSettings(smuId.Value,
                                        UserSettings.CALCULATE_CHECK_IN_UTILIZATION_RATE);
                                    // Utilization is computed only when the setting string is
                                    // exactly "True". Any exception in the lookup turns it off
                                    // below.
                                    if (settings?.SettingsArray != null)
                                        enableCalculateUR = settings[UserSettings.CALCULATE_CHECK_IN_UTILIZATION_RATE] == "True";
                                }
                            }
                            catch
                            {
                                enableCalculateUR = false;
                            }

                            // A disabled member gets an empty string, while a member that fails
                            // with an error gets "0%".
                            memberInfo.UtilizationRate = enableCalculateUR ? CheckInExtensions.GetURValue(totalPortal, totalCW) : string.Empty;
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteError(ex, $"Error of calculating UR for user {memberInfo.Identifier}: {ex.Message}");
                            // A failure for one member is logged and marked "0%" so that the loop
                            // goes on to the others.
                            memberInfo.UtilizationRate = "0%";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An outer failure overwrites every member with "0%", including rates already set
                // earlier in the loop.
                _taskManager.WriteError(ex, $"Error of updating UR data: {ex.Message}");
                foreach (var m in members)
                    m.UtilizationRate = "0%";
            }
        }


        /// <summary>
        /// Only the "Hourly" rate type yields a value. Any other type returns an empty string.
        /// </summary>
        private static string CalculateOvertimeHours(string rateType, int totalDays, DateTimeOffset startDate, TimeSpan totalPortal)
        {
            var overtimeHours = string.Empty;

            if (rateType == "Hourly")
            {
                // Full weeks count as 40 hours each. Leftover days add 8 hours each when they fall
                // on a weekday. For example, 10 days starting on a Monday give 40 hours plus
                // Monday to Wednesday at 24 hours, so 64 hours in all.
                var totalWeeks = totalDays / 7;
                var remainingDays = totalDays % 7;

                var regularHours = totalWeeks * 40.0;
                for (var i = 0; i < remainingDays; i++)
                {
                    var currentDay = startDate.AddDays(totalWeeks * 7 + i);
                    if (currentDay.DayOfWeek != DayOfWeek.Saturday && currentDay.DayOfWeek != DayOfWeek.Sunday)
                    {
                        regularHours += 8.0;
                    }
                }

                var regularHoursTimeSpan = TimeSpan.FromHours(regularHours);

                // With 70 portal hours against that 64-hour budget, 6 hours are formatted as
                // overtime. A total at or under the budget returns an empty string.
                if (totalPortal > regularHoursTimeSpan)
                {
                    var overtimeHoursTimeSpan = totalPortal - regularHoursTimeSpan;
                    overtimeHours = TimeSpanToHoursString(overtimeHoursTimeSpan);
                }
            }

            return overtimeHours;
        }

        private (Row, Row) PrepareHeaderRows(Graphics g, Font f, List<DateTimeOffset> dates, out List<double> columnInfo)
        {
            var headerValues = new List<string> { "Employee", "Rate Type" };
            var headerRow2Values = new List<string> { "", "" };

            foreach (var date in dates)
            {
                // Each date's first-row label is the invariant weekday name plus month/day. It is
                // followed by two blanks so that the label sits over its Portal, CW and PTO
                // columns.
                var dayOfWeek = date.ToString("dddd", CultureInfo.InvariantCulture);
                headerValues.Add($"{dayOfWeek} {date:MM/dd}");
                headerValues.AddRange(new[] { "", "" });
                headerRow2Values.Add("Portal");
                headerRow2Values.Add("CW");
                headerRow2Values.Add("PTO");
            }

            // Total spans five second-row columns: Portal, CW, PTO, UR and OT. The four blanks
            // keep the two rows aligned.
            headerValues.Add("Total");
            headerValues.AddRange(new[] { "", "", "", "" });
            headerRow2Values.Add("Portal");
            headerRow2Values.Add("CW");
            headerRow2Values.Add("PTO");
            headerRow2Values.Add("UR");
            headerRow2Values.Add("OT");
            // The approval columns have blank second-row cells, so both lists end up with 2 + 3n +
            // 7 entries for n dates.
            headerValues.Add("Approved By");
            headerValues.Add("Approved Date");
            headerRow2Values.Add("");
            headerRow2Values.Add("");

            // The rows are built with indices 1U and 2U. The second row's column info is passed to
            // MergeColumnInfo along with the first row's list, and that list is what the out
            // parameter returns.
            var headerRow1 = _exchangeServerController.SingleRow(g, f, out columnInfo, 1U, headerValues.ToArray());
            var headerRow2 = _exchangeServerController.SingleRow(g, f, out var columnInfo2, 2U, headerRow2Values.ToArray());
            _exchangeServerController.MergeColumnInfo(columnInfo, columnInfo2);

            return (headerRow1, headerRow2);
        }
    }
}
