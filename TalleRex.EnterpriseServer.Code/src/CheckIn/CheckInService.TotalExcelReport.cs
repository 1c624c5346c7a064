/*
 * Builds the bytes of an Excel time-tracking report with one row per employee and three hour
 * columns for each calendar day from startDate to endDate. It loads the period's time entries,
 * then gathers employees from settings plus any account that has entries but is not in that list.
 * It matches each employee to a ConnectWise system member by lowercase email and sorts them. For
 * each employee it cuts the shared period data down to that account or member and writes daily
 * values, totals, utilization, overtime and approval details. One graphics object and one font
 * measure every cell so row heights and column widths can be merged into columnGroups before the
 * workbook is generated.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.ConnectWise;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Common;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class CheckInService : ICheckInService
    {
        public async Task<byte[]> GetTotalModelExcelReport(
     DateTimeOffset startDate,
     DateTimeOffset endDate)
        {
            // Fetch data
            var totalData = await GetTotalTimeEntries(startDate, endDate);
            // Declined points are removed before any day value or total is computed; a null
            // TimeEntries stays null, and the sums below then fall back to zero.
            if (totalData.TimeEntries != null)
                totalData.TimeEntries = totalData.TimeEntries.Select(x => x.FilterDeclinedPoints()).ToArray();

            var g = _exchangeServerController.GetSimpleGraphics(global::System.Drawing.GraphicsUnit.Pixel);
            var f = _exchangeServerController.GetSimpleFont();

            // Both ends count, by calendar date: Monday to the following Sunday gives 6 + 1 = 7
            // days. An end one day before the start gives zero days, and anything earlier gives a
            // negative count that Enumerable.Range rejects with an exception.
            var totalDays = (endDate.Date - startDate.Date).Days + 1;
            var dates = Enumerable.Range(0, totalDays).Select(i => startDate.AddDays(i)).ToList();

            // Fetch employee accounts
            var employeesFromSettings = await _userController.GetEmployeesIncludedInEmployeeReportFromPartnerOrg();
            var systemMembersList = await _connectWiseController.GetSystemMembers(null, null);
            // Grouping by lowercase email keeps only the first member per address, so ToDictionary
            // cannot fail on duplicate emails; a null member list becomes an empty dictionary.
            var systemMembersByEmail = systemMembersList?
                .Where(x => !string.IsNullOrWhiteSpace(x.Email))
                .GroupBy(x => x.Email.ToLowerInvariant())
                .ToDictionary(g => g.Key, g => g.First())
                ?? new Dictionary<string, ConnectWiseSystemMember>();

            var missingAccountIds = totalData.TimeEntries?
                .Select(e => e.AccountId)
                .Distinct()
                .ToList() ?? new List<int>();
            // Only accounts with entries but absent from the settings list remain, so their hours
            // still get a row.
            missingAccountIds = missingAccountIds.Where(x => employeesFromSettings.Count(y => y.AccountId == x) == 0).ToList();

            var employees = new List<ExchangeAccount>(employeesFromSettings);

            if (missingAccountIds.Any())
            {
                await using (var context = _dbContextFactory.Create())
                {
                    // The query runs inside OpenCryptoKey and is materialized with ToList before
                    // the context is disposed.
                    var additionalEmployees = context.OpenCryptoKey(k =>
                        k.ExchangeAccountsDecrypted
                         .Where(a => missingAccountIds.Contains(a.AccountID))
                         .ToList());

                    foreach (var acc in additionalEmployees)
                        employees.Add(acc.ToExchangeAccount());
                }
            }

            // Sorting is by the "LastName FirstName" string, with ties broken by the ConnectWise
            // identifier.
            employees = employees
                .Select(a =>
                {
                    // A missing UserPrincipalName is looked up as an empty key, which never
                    // matches because blank emails are dropped above.
                    systemMembersByEmail.TryGetValue(a.UserPrincipalName?.ToLowerInvariant() ?? string.Empty, out var member);
                    return new { A = a, M = member };
                })
                .OrderBy(x => $"{x.A.LastName} {x.A.FirstName}")
                .ThenBy(x => x.M?.Identifier)
                .Select(x => x.A)
                .ToList();

            // The loop reads weekLockedStatuses by position, so these ids must keep the sorted
            // employee order; both lookups use the week of startDate, starting on Monday.
            var employeeIds = employees.Select(x => x.AccountId).ToArray();
            var weekLockedStatuses = await GetLockedWeekStatusForEmployees(employeeIds, startDate.DateTime, DayOfWeek.Monday);
            var weekApprovalInfo = await GetWeekApprovalInfoForEmployees(employeeIds, startDate.DateTime, DayOfWeek.Monday);

            // Prepare headers
            var (headerRow1, headerRow2) = PrepareHeaderRows(g, f, dates, out var columnGroups);
            var contentRows = new List<Row>();
            // Rows 1 and 2 hold the two header rows, so employee rows start at 3.
            uint rowIndex = 3;

            foreach (var (employee, indexForLockStatus) in employees.Select((x, i) => (x, i)))
            {
                var empAccountId = employee.AccountId;
                var empUpn = employee.UserPrincipalName?.ToLowerInvariant();
                systemMembersByEmail.TryGetValue(empUpn ?? string.Empty, out var m);
                var cwIdentifier = m?.Identifier;
                
                // When neither PeerId nor a linked peer is found, both settings lookups below are
                // skipped and their defaults apply.
                var empPeerId = employee.PeerId ?? _userController.GetLinkedPeerIdByOrgUserAccountId(empAccountId);
                

                // ConnectWise entries are attached only when a member identifier was matched;
                // otherwise they stay null and the action total comes out as zero.
                var employeeCheckInPeriod = new CheckInPeriod
                {
                    TimeEntries = totalData.TimeEntries?.Where(x => x.AccountId == empAccountId).ToArray(),
                    ConnectWiseTimeEntries = string.IsNullOrEmpty(cwIdentifier)
                        ? null
                        : totalData.ConnectWiseTimeEntries?.Where(x => x.Member.Identifier == cwIdentifier)
                            .ToArray(),
                    ConnectWisePTOTimeEntries = string.IsNullOrEmpty(cwIdentifier)
                        ? null
                        : totalData.ConnectWisePTOTimeEntries?.Where(x => x.Member.Identifier == cwIdentifier)
                            .ToArray(),
                    LocalApprovedPto =
                        totalData.LocalApprovedPto?.Where(x => x.AccountId == empAccountId).ToArray()
                        ?? Array.Empty<ApprovedPtoSpan>()
                };

                // An unmatched account with no display name and no UPN is shown as "User 42" for
                // account id 42.
                var employeeAlias = m == null
                    ? (!string.IsNullOrEmpty(employee.DisplayName)
                        ? employee.DisplayName
                        : (employee.UserPrincipalName ?? $"User {empAccountId}"))
                    : $"{m.LastName} {m.FirstName}";
                // A lock mark is appended when the positional status entry is false.
                if (!weekLockedStatuses[indexForLockStatus])
                    employeeAlias += $" 🔒";

                // Retrieve EmployeeType using GetUserSettings
                var employeeType = "Hourly";
                // A failed lookup or a null setting value both leave the type as "Hourly".
                try
                {
                    if (empPeerId != null)
                    {
                        var employeeSettings = _userController.GetUserSettings(empPeerId.Value,
                            UserSettings.RATE_TYPE);
                        if (employeeSettings?.SettingsArray != null)
                            employeeType = employeeSettings[UserSettings.RATE_TYPE] ?? "Hourly";
                    }
                }
                catch
                {
                    employeeType = "Hourly";
                }
                var approvedBy = string.Empty;
                var approvedDate = string.Empty;
                // The approver is written as "FirstName LastName", and the date uses the current
                // culture's "g" short date-and-time pattern.
                if (weekApprovalInfo.TryGetValue(empAccountId, out var approvalInfo))
                {
                    if (approvalInfo.ApprovedBy != null)
                    {
                        var approverAccount = _userController.GetUser(approvalInfo.ApprovedBy.Value);
                        approvedBy = approverAccount == null ? string.Empty : approverAccount.FirstName + " " + approverAccount.LastName;
                    }
                    if (approvalInfo.ApprovedDate != null)
                        approvedDate = approvalInfo.ApprovedDate.Value.ToString("g");
                }

                // Each row holds 2 + 3 × days + 7 cells; for 7 days that is 30. This layout must
                // line up with the headers from PrepareHeaderRows.
                var rowValues = new List<string> { employeeAlias, employeeType };
                foreach (var day in dates)
                {
                    var (checkInSpan, actionSpan, ptoSpan) =
                        GetDayData(employeeCheckInPeriod, day);
                    rowValues.Add(TimeSpanToHoursString(checkInSpan));
                    rowValues.Add(TimeSpanToHoursString(actionSpan));
                    rowValues.Add(TimeSpanToHoursString(ptoSpan));
                }

                // Totals are summed over the employee's whole filtered arrays, not over the
                // per-day values. The PTO total uses only the daily hours of locally approved PTO.
                var totalIn = employeeCheckInPeriod.TimeEntries?.Sum(x => x.CheckInSpan) ?? TimeSpan.Zero;
                var totalAction = employeeCheckInPeriod.ConnectWiseTimeEntries?.Sum(x => x.ActionTime)
                                  ?? TimeSpan.Zero;
                var totalPto = employeeCheckInPeriod.LocalApprovedPto?
                    .SelectMany(span => span.DailyHours)
                    .Aggregate(TimeSpan.Zero, (acc, dh) => acc.Add(dh.Hours)) ?? TimeSpan.Zero;

                // Utilization is shown only when the setting is exactly the string "True"; any
                // other value or a failed lookup gives "-".
                var isUrEnabled = false;
                try
                {
                    if (empPeerId != null)
                    {
                        var userSettings = _userController.GetUserSettings(empPeerId.Value,
                            UserSettings.CALCULATE_CHECK_IN_UTILIZATION_RATE);
                        if (userSettings?.SettingsArray != null)
                            isUrEnabled = userSettings[UserSettings.CALCULATE_CHECK_IN_UTILIZATION_RATE] ==
                                          "True";
                    }
                }
                catch
                {
                    isUrEnabled = false;
                }

                var ur = isUrEnabled ? CheckInExtensions.GetURValue(totalIn, totalAction) : "-";
                rowValues.Add(TimeSpanToHoursString(totalIn));
                rowValues.Add(TimeSpanToHoursString(totalAction));
                rowValues.Add(TimeSpanToHoursString(totalPto));
                rowValues.Add(ur);
                // Overtime depends on the employee type, the day count, the start date and the
                // total check-in time.
                rowValues.Add(CalculateOvertimeHours(employeeType, totalDays, startDate, totalIn));
                rowValues.Add(approvedBy);
                rowValues.Add(approvedDate);
                // The post-increment gives the first employee row index 3. The measured heights
                // are then merged into columnGroups, which builds up across all rows before
                // generation.
                contentRows.Add(_exchangeServerController.SingleRowMultiLineCellValues(g, f, out var rowHeights,
                    rowIndex++, rowValues.ToArray()));
                _exchangeServerController.MergeColumnInfo(columnGroups, rowHeights);
            }

            // The sheet is titled "Time Tracking Report" and receives both header rows and the
            // merged column widths.
            return _exchangeServerController.GenerateExcelReportGeneral("Time Tracking Report", headerRow1,
                contentRows.ToArray(), columnGroups, headerRow2);
        }
    }
}
