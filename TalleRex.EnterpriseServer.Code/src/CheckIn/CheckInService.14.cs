/*
 * Handles time tracking for employees. It closes time entries left open from earlier days, serves
 * paged check-in history, links employees to ConnectWise members, repairs missing clock and lunch
 * points, stores employee locations and heartbeats, lists employees with weekly hours and week
 * locks, and returns PTO hours. Each method opens and disposes its own EnterpriseServerContext.
 * Background operations first impersonate the security context taken from the JWT header.
 * CheckOutAll calls CheckOut, which calls CheckOutOnce repeatedly, and CheckOutOnce runs
 * CheckOutInternal. Repair steps send each new point to ConnectWise before writing it to the
 * database, so a failed send stops the database write and ends the run.
 */
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    /// <summary>
    /// Check-in service implementation
    /// </summary>
    public partial class CheckInService : ICheckInService
    {
        #region Constructors

        /// <summary>
        /// Creates new instance of check-in service
        /// </summary>
        /// <param name="security">Initialized security context</param>
        public CheckInService(SecurityContext security)
        {
            // The security context given here is used for three things: its token drives
            // impersonation in CheckOutInternal and the clearing-house notification in
            // MendClockInsAndClockOuts, and its AccountId is the first source of the "locked by"
            // value in the week-lock methods.
            _Security = security;
        }

        #endregion

        /// <summary>
        /// Collects every account that has at least one time entry with no EndDate and checks each
        /// one out in turn. Distinct means an account with several open entries is visited only
        /// once, because CheckOut keeps looping on that account. The impersonation scope covers the
        /// query and every CheckOut call, so all of them run under the header token's identity.
        /// </summary>
        public async Task CheckOutAll()
        {
            var token = SecurityContextHelper.GetJwtTokenFromHeader();
            using (var bgSecurityAuthToken = SecurityContextHelper.ImpersonateSecurityContext(token))
            {    
                // This context is used only for the open-entry query. Each CheckOut iteration
                // opens its own context through CheckOutOnce.
                using var dbEfUnencrypted = new EnterpriseServerContext();

                // Only account ids are read here. The open entries themselves are read again
                // inside CheckOutInternal, so they reflect any points written for earlier
                // accounts.
                var openTimeEntries = await dbEfUnencrypted.TimeEntries.Where(x => x.EndDate == null).Select(x => x.AccountID).Distinct().ToArrayAsync();
                foreach (var accountId in openTimeEntries)
                {
                    // Awaited one account at a time, so accounts are processed one after another
                    // and never in parallel.
                    await CheckOut(accountId);
                }
            }
        }
        /// <summary>
        /// Gives CheckOutInternal a fresh context on every call, so each iteration of CheckOut
        /// reads the current database state. Returns the entry that was processed, or null when no
        /// entry qualified. A null return is what ends CheckOut's loop.
        /// </summary>
        public async Task<TimeEntriesEntity> CheckOutOnce(int accountId, DateTimeOffset? checkOutDateTime = null)
        {
            using var dbEfContext = new EnterpriseServerContext();

            return await this.CheckOutInternal(dbEfContext, accountId, checkOutDateTime);
        }

        /// <summary>
        /// Builds the paged history. Rows are limited to peers in the caller's token hierarchy. The
        /// optional search and type filter are applied in the database, the total is counted, and
        /// rows are projected and loaded. Deleted-editor names are filled in memory, then the rows
        /// are sorted and a page is cut from the sorted list.
        /// </summary>
        public async Task<PagedData<CheckInTrackingHistory>> GetHistoryAsync(DataQueryOptions queryOptions)
        {
            var token = SecurityContextHelper.GetJwtTokenString();
            var decodedToken = SecurityContextHelper.DecodeSecurityToken(token);

            await using var dbEfContext = new EnterpriseServerContext();

            var query = dbEfContext.CheckInHistory
                .Where(x => decodedToken.OwnerHierarchyPeerIds.Contains(x.PeerId));

            // Server-side filtering by employee identifier
            if (queryOptions.Search is not null)
            {
                // The search text is trimmed and matched as a substring of either the subject's or
                // the editor's identifier. A row with a null identifier on one side can still
                // match through the other side.
                var search = queryOptions.Search.Trim();
                query = query.Where(x =>
                    (x.Subject.Identifier != null && x.Subject.Identifier.Contains(search)) ||
                    (x.Editor.Identifier != null && x.Editor.Identifier.Contains(search)));
            }

            // Server-side filtering by announcement (response) status
            if (queryOptions.Filters is not null)
            {
                // Only the filter whose Field is "isAutoResponse" is used, and its value is read
                // as text. That text is matched against the check-in type labels below, not
                // against a response flag.
                var responseFilterValue = queryOptions.Filters
                    .FirstOrDefault(f => f.Field == "isAutoResponse").Value;

                if (responseFilterValue != null)
                {
                    var value = responseFilterValue.ToString().Trim();

                    // Find matching CheckInType enum values by partial display name match
                    var enumMappings = new Dictionary<string, CheckInType>
                    {
                        { "Clock In", CheckInType.ClockIn },
                        { "Clock Out", CheckInType.ClockOut },
                        { "Lunch Start", CheckInType.LunchStart },
                        { "Lunch End", CheckInType.LunchEnd },
                        { "Phone Answered", CheckInType.PhoneAnswered },
                        { "Phone Missed (Channel Dropped)", CheckInType.PhoneMissed_ChannelDroppedInQueue }
                    };

                    // The match is a partial, case-insensitive substring test on the label. For
                    // example, "lunch" selects both LunchStart and LunchEnd, "clock" selects
                    // ClockIn and ClockOut, and "Missed" selects only the dropped-channel type.
                    // Text that matches no label adds no condition, so every row stays in the
                    // result.
                    var matchingEnumValues = enumMappings
                        .Where(pair => pair.Key.Contains(value, StringComparison.OrdinalIgnoreCase))
                        .Select(pair => (int)pair.Value)
                        .ToArray();

                    if (matchingEnumValues.Length > 0)
                    {
                        // Types are compared as ints, so the local int array can be turned into a
                        // database IN condition.
                        query = query.Where(x => matchingEnumValues.Contains((int)x.Type));
                    }
                }
            }

            // The count is taken on the filtered query before projection and paging, so it reports
            // all matching rows rather than the page size. It stays 0 when the options do not ask
            // for a count.
            var count = 0;
            if (queryOptions.Count)
            {
                count = await query.CountAsync();
            }

            // The editor name is null when no Editor is linked. The deleted editor's identifier
            // and names travel with each row so the fallback below can be applied after loading.
            // Type becomes the enum name text.
            var historyQuery = query
                .Select(x => new
                {
                    Row = new CheckInTrackingHistory
                    {
                        Id = x.Id,
                        SubjectAccountId = x.SubjectAccountId,
                        Subject = x.Subject.FirstName + " " + x.Subject.LastName,
                        EditorAccountId = x.EditorAccountId,
                        PeerId = x.PeerId,
                        Editor = x.Editor == null ? null : x.Editor.FirstName + " " + x.Editor.LastName,
                        StartDate = x.StartDate,
                        EndDate = x.EndDate,
                        AddedDate = x.AddedDate,
                        Type = x.Type.ToString(),
                    },
                    DeletedIdentifier = x.EditorDeleted == null ? null : x.EditorDeleted.Identifier,
                    DeletedFirstName = x.EditorDeleted == null ? null : x.EditorDeleted.FirstName,
                    DeletedLastName = x.EditorDeleted == null ? null : x.EditorDeleted.LastName
                });

            // Materialize after filtering
            var history = await Task.Run(() => historyQuery.ToArray());

            // The deleted editor's details replace the editor name only when Editor is null or
            // empty and a deleted identifier exists. The rows are then ordered by StartDate in
            // memory before the query options are applied.
            var sortItems = history
                .Select(x =>
                {
                    // Fallback: when the editor user has been deleted, use the deleted user's info
                    if (string.IsNullOrEmpty(x.Row.Editor) && !string.IsNullOrEmpty(x.DeletedIdentifier))
                    {
                        x.Row.Editor = DeletedAuthorNames.Format(
                            x.DeletedIdentifier,
                            x.DeletedFirstName,
                            x.DeletedLastName);
                    }
                    return x.Row;
                })
                .OrderBy(x => x.StartDate);

            // The option-driven ordering runs over the StartDate-ordered, in-memory sequence, not
            // over a database query.
            var sortedItems = queryOptions.BuildOrderByQueryWithFieldMappings(sortItems);

            var result = new PagedData<CheckInTrackingHistory>();
            // Page numbers start at zero. For example, with DisplayItems 25 and Page 2, rows 50 to
            // 74 are returned. When TopRows is -1, Items is not assigned here at all.
            if (queryOptions.TopRows != -1)
            {
                result.Items = sortedItems.Skip(queryOptions.DisplayItems * queryOptions.Page)
                    .Take(queryOptions.DisplayItems)
                    .ToArray()
                ;
            }
            if (queryOptions.Count)
            {
                result.Count = count;
            }
            return result;
        }

        /// <summary>
        /// Links employees from settings that have no PeerId to ConnectWise members by matching the
        /// account's UserPrincipalName to the member's email. Matched member ids and names are
        /// copied onto the user row, and the identifier is recalculated for every user row sharing
        /// that identifier hash. Each save is retried on concurrency conflicts.
        /// </summary>
        public async Task SyncEmployeesAsync()
        {
            var token = SecurityContextHelper.GetJwtTokenFromHeader();
            using (var bgSecurityAuthToken = SecurityContextHelper.ImpersonateSecurityContext(token))
            {
                var employeesFromSettings = EmployeeHelper.GetEmployeesFromSettings();
                var missingAccountIds = employeesFromSettings.Where(x => x.PeerId == null).Select(x => x.AccountId).ToList();

                // When every settings employee already has a PeerId, nothing is read from
                // ConnectWise or the database.
                if (missingAccountIds.Count == 0)
                {
                    return;
                }

                var systemMembers = await ConnectWiseManager.GetEmployeesAsync();
                // Members without an email are dropped. When several members share an email
                // (ignoring case), the first one returned is kept, so the dictionary never fails
                // on duplicate keys.
                var systemMembersByEmail = systemMembers
                    .Where(m => !string.IsNullOrEmpty(m.Email))
                    .GroupBy(m => m.Email.ToLowerInvariant())
                    .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);

                var decryptedAccounts = new List<TalleRex.EnterpriseServer.Code.Data.Entity.Entities.ExchangeAccountsDecryptedEntity>();
                using (var dbDecrypted = new EnterpriseServerContext())
                {
                    // Only accounts in the missing list that have a non-empty UserPrincipalName
                    // are loaded. The context is disposed before the update loop, which opens its
                    // own contexts.
                    decryptedAccounts = await dbDecrypted.ExchangeAccountsDecrypted
                        .Where(x => missingAccountIds.Contains(x.AccountID))
                        .Where(x => !string.IsNullOrEmpty(x.UserPrincipalName))
                        .ToListAsync();
                }

                // For each account, the lowercased UserPrincipalName is used to look up a member.
                // Fallback last and first names are computed, but only the member's own names are
                // written later. A hash of the lowercased UserPrincipalName is also computed, and
                // it finds the user rows to update.
                var employees = decryptedAccounts
                    .Select(x => new TalleRex.Providers.Base.HostedSolution.ExchangeAccount
                    {
                        AccountId = x.AccountID,
                        AccountName = x.AccountName,
                        DisplayName = x.DisplayName,
                        UserPrincipalName = x.UserPrincipalName
                    })
                    .Select(x => new
                    {
                        Employee = x,
                        EmailLower = x.UserPrincipalName?.ToLowerInvariant()
                    })
                    .Select(x => new
                    {
                        x.Employee,
                        Member = x.EmailLower != null && systemMembersByEmail.TryGetValue(x.EmailLower, out var m) ? m : null
                    })
                    .Select(x => new
                    {
                        x.Employee,
                        x.Member,
                        LastName = x.Member?.LastName ?? x.Employee.DisplayName ?? x.Employee.UserPrincipalName,
                        FirstName = x.Member?.FirstName ?? string.Empty
                    })
                    .Select(x => new
                    {
                        x.Employee,
                        x.Member,
                        x.LastName,
                        x.FirstName,
                        Hash = CryptoHelper.ComputeHash(x.Employee.UserPrincipalName?.ToLowerInvariant())
                    })
                    .ToList();

                for (int i = 0; i < employees.Count; i++)
                {
                    var employee = employees[i];
                    // The hash's text form is compared with the IdentifierHash column. Every user
                    // row with the same hash is loaded, because the identifier is recalculated
                    // across that whole set.
                    var employeeHash = employee.Hash.ToString();

                    // Retry loop: read the employee fresh from DB, apply its update, save.
                    // If the save fails with a concurrency error, retry with a fresh read.
                    const int maxRetries = 3;
                    // The loop runs attempts 0 to 3, so there are at most four tries. Each try
                    // uses a new context and re-reads the rows, so a retry never saves the stale
                    // tracked values that caused the conflict.
                    for (int attempt = 0; attempt <= maxRetries; attempt++)
                    {
                        using (var dbUnencrypted = new EnterpriseServerContext())
                        {
                            var freshEmployees = await dbUnencrypted.Users
                                .Where(x => x.IdentifierHash == employeeHash)
                                .ToArrayAsync();

                            // Only the row whose Id equals the account id receives the ConnectWise
                            // id and names. The other rows sharing the hash only get the
                            // recalculated identifier.
                            var employeeToUpdate = freshEmployees.FirstOrDefault(e => e.Id == employee.Employee.AccountId);
                            if (employeeToUpdate == null)
                            {
                                break; // employee not found (deleted), no update needed
                            }

                            // With no matching member, or a member without a ThirdPartyId, the
                            // employee is skipped without saving anything.
                            if (employee.Member?.ThirdPartyId.HasValue != true)
                            {
                                break; // no ConnectWise member match, no update needed
                            }

                            employeeToUpdate.ConnectWiseId = employee.Member.ThirdPartyId.Value;
                            employeeToUpdate.FirstName = employee.Member.FirstName;
                            employeeToUpdate.LastName = employee.Member.LastName;

                            // The identifier and hash are derived from the whole set of rows after
                            // the name change. They are then written to every row so that all rows
                            // sharing the hash stay consistent. The third output is not used.
                            freshEmployees.CalculateIdentifier(
                                out var freshIdentifier,
                                out var freshIdentifierHash,
                                out _);

                            foreach (var member in freshEmployees)
                            {
                                member.Identifier = freshIdentifier;
                                member.IdentifierHash = freshIdentifierHash;
                            }

                            try
                            {
                                // A successful save ends the retry loop. Only
                                // DbUpdateConcurrencyException is caught; any other exception ends
                                // the whole sync.
                                await dbUnencrypted.SaveChangesAsync();
                                break; // success, exit retry loop
                            }
                            catch (DbUpdateConcurrencyException ex)
                            {
                                LoggerProxy.Default.Warn(
                                    $"Concurrency error syncing employee AccountId={employee.Employee.AccountId}, attempt {attempt + 1}: {ex.Message}");

                                // After the fourth failed try, the employee is logged as failed
                                // and left unchanged. The outer loop then carries on with the next
                                // employee.
                                if (attempt == maxRetries)
                                {
                                    LoggerProxy.Default.Error(
                                        $"Failed to sync employee AccountId={employee.Employee.AccountId} after {maxRetries + 1} attempts due to concurrency conflicts.");
                                    break;
                                }
                                // next attempt will read fresh data
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repairs time points for each employee in the check-in employee settings group, using
        /// that employee's database entries and points, ConnectWise time entries and approved PTO.
        /// The steps, in order, add missing clock-outs, add missing clock-ins, and handle lunch
        /// ends. The first pass then places lunch start and end points on short ConnectWise days.
        /// The second pass reloads the data and injects lunch ends on days with no lunch. Any mend
        /// comments are logged and sent as a notification, and the scheduler job is deleted last.
        /// </summary>
        public async Task MendClockInsAndClockOuts()
        {
            var token = SecurityContextHelper.GetJwtTokenFromHeader();
            using (var bgSecurityAuthToken = SecurityContextHelper.ImpersonateSecurityContext(token))
            {
                using (var dbEfUnencrypted = new EnterpriseServerContext())
                {
                    // Each settings group yields one employee's list of settings. The id,
                    // identifier and first name are read from that list by setting name.
                    var employees = await dbEfUnencrypted.ApplicationSettingGroups
                        .Where(x => x.ScopeId == GlobakSettingScopeId.Application &&
                        x.Group == $"{ApplicationSettingsConstants.CheckInGroup}_{ApplicationSettingsConstants.Employee}")
                        .Select(x => x.ApplicationSettings)
                        .ToListAsync();
                    // A user whose FirstName is "CheckIn" must exist, because its Id is read
                    // straight away to load that account's peer hierarchy.
                    var checkInAgent = await dbEfUnencrypted.Users.Where(x => x.FirstName == "CheckIn").FirstOrDefaultAsync();
                    var agentHierarchy = await SecurityContextHelper.GetAccountHierarchyPeerIdsAsync(dbEfUnencrypted, checkInAgent.Id);

                    foreach (var employee in employees)
                    {
                        // First requires the "_Id" and "_UserIdentifier" settings to be present. A
                        // null IntValue becomes account 0, and a null identifier becomes an empty
                        // string.
                        var accountId = employee.First(x => x.Name == $"{ApplicationSettingsConstants.CheckInEmployee}_Id").IntValue ?? 0;
                        var cwIdentifier = employee.First(x => x.Name == $"{ApplicationSettingsConstants.CheckInEmployee}_UserIdentifier").StringValue ?? "";
                        var peerId = EmployeeHelper.GetPeerIdOfEmployee(cwIdentifier);
                        var allTimeEntries = await dbEfUnencrypted.TimeEntries.Where(x => x.AccountID == accountId).ToArrayAsync();
                        var allTimeEntryIds = allTimeEntries.Select(x => (long)x.Id).ToArray();
                        // ConnectWise time entries for the range are fetched for each employee and
                        // narrowed to those whose Identifier equals this employee's identifier.
                        var allCwTimeEntries = (await EmployeeHelper.GetTimeEntriesForRangeAsync())
                            .Where(t => t.Identifier == cwIdentifier)
                            .ToList();

                        // Approved PTO is fetched for each employee. When no peer id resolves from
                        // the identifier, the filter keeps no PTO, and ptoDaysByDay ends up empty.
                        var allPtoDays = await ConnectWiseManager.GetApprovedPtoAsync();

                        var ptoDaysForEmployee = allPtoDays.Where(x => peerId.HasValue && x.UserId == peerId.Value);

                        var ptoDaysByDay = ptoDaysForEmployee.SelectMany(x => x.Days ?? Array.Empty<PtoDayHours>()).GroupBy(x => x.Date);

                        // All points for the employee's entries are loaded in one query and then
                        // attached to their entries in memory by TimeEntryId. The counts and First
                        // or Last checks below read only these in-memory lists.
                        var timeEntryPoints = await dbEfUnencrypted.TimeEntryPoints.Where(x => allTimeEntryIds.Contains(x.TimeEntry.Id)).ToArrayAsync();

                        foreach (var timeEntry in allTimeEntries)
                        {
                            timeEntry.TimeEntryPoints = timeEntryPoints.Where(x => x.TimeEntryId == timeEntry.Id).ToArray();
                        }

                        var mendMessageItems = new List<string>();

                        // An entry qualifies when it has exactly one LunchStart and exactly one
                        // LunchEnd on the entry's own calendar date. The broken-lunch selections
                        // below are the exact complement of this set.
                        var mendTimeEntries = allTimeEntries.Where(x =>
                            x.TimeEntryPoints.Count(y => y.Type == CheckInType.LunchStart && x.Date.Date == y.Date.Date) == 1 &&
                            x.TimeEntryPoints.Count(y => y.Type == CheckInType.LunchEnd && x.Date.Date == y.Date.Date) == 1)
                            .ToList();

                        #region Tool-Fix missing Clock Out

                        // Find time entries with broken lunch (not exactly 1 LunchStart + 1 LunchEnd)
                        var lunchBrokenTimeEntries = allTimeEntries.Where(x =>
                            x.TimeEntryPoints.Count(y => y.Type == CheckInType.LunchStart && x.Date.Date == y.Date.Date) != 1 ||
                            x.TimeEntryPoints.Count(y => y.Type == CheckInType.LunchEnd && x.Date.Date == y.Date.Date) != 1)
                            .ToArray();

                        // Of the broken-lunch entries, only those whose first attached point is a
                        // ClockIn are given a clock-out. The order of points here is the order the
                        // query returned them.
                        var brokenLunchClockIns = lunchBrokenTimeEntries.Where(x =>
                            x.TimeEntryPoints.First().Type == CheckInType.ClockIn).ToArray();

                        // Both passes add a count line to mendMessageItems, so the list holds at
                        // least two items by the time the notification joins it.
                        mendMessageItems.Add($"{brokenLunchClockIns.Count()} missing clock-outs found on broken lunch days (no LunchEnd).");

                        Console.WriteLine($"Found {brokenLunchClockIns.Count()} missing Clock Ins");
                        foreach (var timeEntry in brokenLunchClockIns)
                        {
                            // Get all check-ins sorted by date
                            var allCheckInPoints = timeEntry.TimeEntryPoints.OrderBy(x => x.Date).ToArray();

                            // Find check-ins on the same day as clock-in
                            var sameDayCheckInPoints = allCheckInPoints.Where(x => x.Date != timeEntry.Date && x.Date.Date == timeEntry.Date.Date).ToArray();

                            // The clock-out time is chosen from other points recorded on the same
                            // date as the entry, excluding the entry's own start time.
                            DateTime checkOutDate;

                            // With no other same-day points, the search is for a LunchEnd after
                            // the first point on that point's date. If none is found, the
                            // clock-out falls at the entry's start plus half of the hours.
                            if (sameDayCheckInPoints.Length == 0)
                            {
                                // Same-day patterns: LI → LS → LI, or LI → LI (missing LE / LO)
                                var lunchEnd = timeEntry.TimeEntryPoints.FirstOrDefault(x => x.Date > timeEntry.TimeEntryPoints.First().Date &&
                                    x.Type == CheckInType.LunchEnd && x.Date.Date == timeEntry.TimeEntryPoints.First().Date.Date);

                                if (lunchEnd != null)
                                {
                                    // LI → LS → LI: has LunchEnd but missing LunchOut
                                    checkOutDate = lunchEnd.Date.AddMinutes(1);
                                }
                                else
                                {
                                    // LI → LI: missing both LunchEnd and LunchOut
                                    var lunchBreakOfThirtyMinutes = timeEntry.GetHours().Hours * 60 / 2;
                                    // The minutes are half of the whole hours from GetHours, times
                                    // 60. For example, 8 hours gives 8 * 60 / 2 = 240 minutes, so
                                    // the clock-out is the entry Date plus 241 minutes.
                                    checkOutDate = timeEntry.Date.AddMinutes(lunchBreakOfThirtyMinutes).AddMinutes(1);
                                }
                            }
                            else
                            {
                                // Has lunch start on the clock-in day - find lunch end
                                var lunchStart = sameDayCheckInPoints.Where(x => x.Type == CheckInType.LunchStart).OrderBy(x => x.Date).FirstOrDefault();

                                // Handle missing LunchStart - use fallback when no LunchStart on same day as clock-in
                                if (lunchStart == null)
                                {
                                    // Calculate lunch end based on middle of daily hours
                                    var lunchBreakOfThirtyMinutes = (timeEntry.GetHours()).Hours * 60 / 2;
                                    // This case has same-day points but no LunchStart among them.
                                    // It uses the same half-of-hours rule measured from the entry
                                    // Date, for example 6 hours gives 180 + 1 = 181 minutes after
                                    // the start.
                                    checkOutDate = timeEntry.Date.AddMinutes(lunchBreakOfThirtyMinutes).AddMinutes(1);
                                }
                                else
                                {
                                    // Find lunch end: either same day as lunch start OR next occurring lunch end
                                    var lunchEnd = timeEntry.TimeEntryPoints.FirstOrDefault(x =>
                                        x.Date > lunchStart.Date &&
                                        x.Type == CheckInType.LunchEnd &&
                                        (x.Date.Date == lunchStart.Date.Date || true)); // Either same day or any later day

                                    // A LunchEnd after the lunch start, from that day or a later
                                    // one, places the clock-out one minute after it.
                                    if (lunchEnd != null)
                                    {
                                        // Set clock-out to lunch end + 1 minute
                                        checkOutDate = lunchEnd.Date.AddMinutes(1);
                                    }
                                    else
                                    {
                                        // If no lunch end, calculate based on middle of daily hours
                                        var lunchBreakOfThirtyMinutes = timeEntry.GetHours().Hours * 60 / 2;
                                        // Unlike the other fallbacks, this one measures from the
                                        // lunch start. For example, a lunch start at 12:00 with 8
                                        // hours gives 16:01.
                                        checkOutDate = lunchStart.Date.AddMinutes(lunchBreakOfThirtyMinutes).AddMinutes(1);
                                    }
                                }
                            }

                            // ConnectWise receives the time shifted by the ConnectWise offset
                            // helper, while the database receives the unshifted checkOutDate as a
                            // ClockOut. Sending first means a failed send throws before anything
                            // is stored.
                            var offsetDateFromEmployeePerspective = EmployeeHelper.GetDateWithConnectWiseTimeZoneOffsetApplied(checkOutDate);

                            var cwEntry = allCwTimeEntries.FirstOrDefault();

                            Console.WriteLine($"Timeentry Date: {timeEntry.Date.ToLocalTime()} - Start Date: {timeEntry}");

                            try
                            {
                                await EmployeeHelper.SendTimeEntryCheckPointsToConnectWise([timeEntry], [offsetDateFromEmployeePerspective], default);
                                EmployeeHelper.AddTimeEntryCheckPointsToDb([timeEntry], new[] { checkOutDate }, new[] { CheckInType.ClockOut }, default);
                            }
                            catch (Exception exc)
                            {
                                throw;
                            }
                        }

                        #endregion

                        #region Tool-Fix missing Clock In

                        // Find time entries with broken lunch (not exactly 1 LunchStart + 1 LunchEnd)
                        var lunchBrokenTimeEntriesClockInFix = allTimeEntries.Where(x =>
                            x.TimeEntryPoints.Count(y => y.Type == CheckInType.LunchStart && x.Date.Date == y.Date.Date) != 1 ||
                            x.TimeEntryPoints.Count(y => y.Type == CheckInType.LunchEnd && x.Date.Date == y.Date.Date) != 1)
                            .ToArray();

                        // Of the broken-lunch entries, those whose last attached point is a
                        // ClockOut receive a point one minute after the entry's Date, recorded as
                        // ClockIn.
                        var brokenLunchClockOuts = lunchBrokenTimeEntriesClockInFix.Where(x =>
                            x.TimeEntryPoints.Last().Type == CheckInType.ClockOut).ToArray();

                        mendMessageItems.Add($"{brokenLunchClockOuts.Count()} missing clock-ins found on broken lunch days (no LunchEnd).");

                        Console.WriteLine($"Found {brokenLunchClockOuts.Count()} missing Clock Outs");
                        foreach (var timeEntry in brokenLunchClockOuts)
                        {
                            // For example, an entry dated 08:00 gets a ClockIn point stored at
                            // 08:01, with the offset-shifted 08:01 sent to ConnectWise.
                            var checkOutDate = timeEntry.Date.AddMinutes(1);
                            var offsetDateFromEmployeePerspective = EmployeeHelper.GetDateWithConnectWiseTimeZoneOffsetApplied(checkOutDate);

                            var cwEntry = allCwTimeEntries.FirstOrDefault();

                            Console.WriteLine($"Timeentry Date: {timeEntry.Date.ToLocalTime()} - Start Date: {timeEntry}");

                            try
                            {
                                await EmployeeHelper.SendTimeEntryCheckPointsToConnectWise([timeEntry], [offsetDateFromEmployeePerspective], default);
                                EmployeeHelper.AddTimeEntryCheckPointsToDb([timeEntry], new[] { checkOutDate }, new[] { CheckInType.ClockIn }, default);
                            }
                            catch (Exception exc)
                            {
                                throw;
                            }
                        }

                        #endregion
                        #region Tool-Fix missing LunchEnd where LunchStart exists but LunchEnd is missing
                        // Runs over entries with exactly one same-day lunch start and end. A
                        // synthetic lunch end is built only when no later LunchStart follows the
                        // recorded end, and it is sent and stored one minute after its time.
                        foreach (var mendTimeEntry in mendTimeEntries)
                        {
                            var lunchStart = mendTimeEntry.TimeEntryPoints.FirstOrDefault(x => x.Type == CheckInType.LunchStart && x.Date.Date == mendTimeEntry.Date.Date);
                            var lunchEnd = mendTimeEntry.TimeEntryPoints.FirstOrDefault(x => x.Type == CheckInType.LunchEnd && x.Date.Date == mendTimeEntry.Date.Date);
                            var lunchOut = mendTimeEntry.TimeEntryPoints.FirstOrDefault(x => lunchEnd != null && x.Date > lunchEnd.Date &&
                                x.Type == CheckInType.LunchStart && x.Date.Date == mendTimeEntry.Date.Date);

                            if (lunchEnd != null)
                            {
                                // LunchEnd already recorded for this day.
                                continue;
                            }

                            if (mendTimeEntry.Date.Date != lunchStart.Date.Date)
                            {
                                // There is a ClockIn two days prior, that never ended.
                                // I have taken care of this one in the first pass.
                                continue;
                            }

                            if (lunchOut == null)
                            {
                                // The half-day rule here uses GetHoursWithoutLunch. For example, 7
                                // hours gives 7 * 60 / 2 = 210 minutes after the lunch start.
                                var lunchBreakOfThirtyMinutes = mendTimeEntry.GetHoursWithoutLunch().Hours * 60 / 2;
                                lunchEnd = new TimeEntryPointsEntity
                                {
                                    Date = lunchStart.Date.AddMinutes(lunchBreakOfThirtyMinutes),
                                    Type = CheckInType.LunchEnd
                                };
                            }
                            var offsetDateFromEmployeePerspective = EmployeeHelper.GetDateWithConnectWiseTimeZoneOffsetApplied(lunchEnd.Date.AddMinutes(1));

                            // First requires a ConnectWise entry starting on the lunch end's date.
                            // Without one, it throws and the run stops.
                            var cwEntry = allCwTimeEntries.First(x => x.Start.Date == lunchEnd.Date.Date);

                            Console.WriteLine($"Timeentry Date: {mendTimeEntry.Date.ToLocalTime()} - Start Date: {cwEntry.Start.ToLocalTime()}");

                            try
                            {
                                await EmployeeHelper.SendTimeEntryCheckPointsToConnectWise(new[] { mendTimeEntry }, new[] { offsetDateFromEmployeePerspective }, default);
                                EmployeeHelper.AddTimeEntryCheckPointsToDb(new[] { mendTimeEntry }, new[] { lunchEnd.Date }, new[] { CheckInType.LunchEnd }, default);
                            }
                            catch (Exception exc)
                            {
                                throw;
                            }
                        }

                        #endregion

                        // Each lunch pair added in the first pass is recorded here. Whether this
                        // list is empty decides whether a notification is sent.
                        var mendComments = new List<string>();

                        #region First pass
                        // The first pass only looks at ConnectWise days shorter than 425 minutes.
                        var timeEntriesWithLessThanExpectedTime = allCwTimeEntries.Where(x => x.GetHours().TotalMinutes < 425);

                        foreach (var timeEntry in timeEntriesWithLessThanExpectedTime)
                        {
                            // By default, the lunch candidate is 30 minutes after the ConnectWise
                            // start. When PTO covers that date, a PTO total whose Hours component
                            // is 8 skips the day. Otherwise, the minutes become half of the hours
                            // counted from midnight plus the PTO total. For example, 4 PTO hours
                            // gives a 04:00 reference; if GetHours then yields 3, the minutes are
                            // 90.
                            var lunchBreakOfThirtyMinutes = 30;

                            if (allPtoDays != null)
                            {
                                var parsedDate = timeEntry.Start.Date;
                                var dailyPtoForDay = ptoDaysByDay.FirstOrDefault(x => x.Key.Date == parsedDate)?.ToList();
                                if (dailyPtoForDay?.Count > 0)
                                {
                                    var totalHours = dailyPtoForDay.Aggregate(TimeSpan.Zero, (acc, dayHours) => acc + dayHours.Hours);

                                    if (totalHours.Hours == 8)
                                    {
                                        continue; // Whole Day of work off in a day
                                    }
                                    var fromTimeAsDateTime = parsedDate.Date.Add(totalHours);
                                    var totalHoursWithoutPto = timeEntry.GetHours(fromTimeAsDateTime).Hours;

                                    lunchBreakOfThirtyMinutes = totalHoursWithoutPto * 60 / 2;
                                }
                            }
                            // The candidate lunch start is the local start plus the chosen
                            // minutes. It is converted by the ConnectWise offset helper, and the
                            // lunch slot's default position is 30 minutes after that converted
                            // time.
                            var findDateWithLessThanTargetHours = timeEntry.Start.ToLocalTime().AddMinutes(lunchBreakOfThirtyMinutes);
                            var findDateWithOffsetAppliedFromConnectWise = EmployeeHelper.GetDateWithConnectWiseTimeZoneOffsetApplied(findDateWithLessThanTargetHours);

                            var mendEntry = mendTimeEntries.FirstOrDefault(x => x.Date.Date == timeEntry.Start.Date);
                            var findoffsetDate = findDateWithOffsetAppliedFromConnectWise.AddMinutes(30);

                            // When a fully-lunched database entry exists for the same date, the
                            // slot is rebuilt on that entry. The candidate's time since midnight
                            // of the entry's date is added to the entry's Date.
                            if (mendEntry != null)
                            {
                                var differenceBetweenLunchEndAndClockin = findDateWithLessThanTargetHours - mendEntry.Date.Date;
                                findoffsetDate = mendEntry.Date.AddHours(differenceBetweenLunchEndAndClockin.TotalHours);

                                // An extra 30 minutes is added unless the converted candidate is
                                // at or before the ConnectWise End and the needed hours, minus the
                                // time left until End, come to 8 hours or less. In that case
                                // nothing is added.
                                int offsetMinutes = 30;
                                if (findDateWithOffsetAppliedFromConnectWise <= timeEntry.End)
                                {
                                    var totalNeededTimeWithoutLunch = timeEntry.GetHours();

                                    var checkTime = totalNeededTimeWithoutLunch - (timeEntry.End.ToLocalTime() - findDateWithOffsetAppliedFromConnectWise);

                                    if (checkTime.TotalHours <= 8)
                                    {
                                        offsetMinutes = 0;
                                    }
                                }

                                findoffsetDate = findoffsetDate.AddMinutes(offsetMinutes);

                                // A point within one second of the slot counts as already present,
                                // and nothing is added. Otherwise, the database gets LunchStart at
                                // the slot and LunchEnd 30 minutes later, while ConnectWise gets
                                // the slot plus 1 and plus 31 minutes. The continue skips the
                                // fallback path below.
                                var checkIfAlreadyExists = mendEntry.TimeEntryPoints.FirstOrDefault(x => Math.Abs(x.Date.Subtract(findoffsetDate).TotalSeconds) <= 1);
                                if (checkIfAlreadyExists == null)
                                {
                                    mendComments.Add($"Mended Date: {findoffsetDate.Date} Time: {findoffsetDate.ToLocalTime():HH:mm:ss.FFFFFF} - Lunch Start");
                                    mendComments.Add($"Mended Date: {findoffsetDate.Date} Time: {(findoffsetDate.AddMinutes(30)).ToLocalTime():HH:mm:ss.FFFFFF} - Lunch End");

                                    //We're adding one minute because of time rounding CW.
                                    await EmployeeHelper.SendTimeEntryCheckPointsToConnectWise(new[] { mendEntry }, new[] { findoffsetDate.AddMinutes(1) }, default);
                                    EmployeeHelper.AddTimeEntryCheckPointsToDb(new[] { mendEntry }, new[] { findoffsetDate }, new[] { CheckInType.LunchStart }, default);

                                    await EmployeeHelper.SendTimeEntryCheckPointsToConnectWise(new[] { mendEntry }, new[] { findoffsetDate.AddMinutes(31) }, default);
                                    EmployeeHelper.AddTimeEntryCheckPointsToDb(new[] { mendEntry }, new[] { findoffsetDate.AddMinutes(30) }, new[] { CheckInType.LunchEnd }, default);

                                    continue;
                                }
                            }

                            // This fallback runs when there is no same-day mend entry or the slot
                            // is already taken. It loads the points of the database entry whose id
                            // equals the ConnectWise entry's ReferenceRecId.
                            var entryPoints = await dbEfUnencrypted.TimeEntryPoints.Where(x => x.TimeEntry.Id == timeEntry.ReferenceRecId).ToArrayAsync();


                            // Determine whether the found lunch end point is 30 minutes after a lunch start and
                            // if it is on the same day.
                            var isValidLunchEnd = true;
                            // A point exactly at the converted candidate counts as a valid lunch
                            // point only when a LunchStart on the same date sits exactly 30
                            // minutes before it.
                            var possibleLunchPoint = entryPoints.FirstOrDefault(x => x.Date == findDateWithOffsetAppliedFromConnectWise);
                            if (possibleLunchPoint != null)
                            {
                                var lunchStart = entryPoints.FirstOrDefault(x => x.Type == CheckInType.LunchStart && x.Date.Date == possibleLunchPoint.Date.Date);

                                var expectedDateAndTime = lunchStart.Date.AddMinutes(30);
                                if (expectedDateAndTime != possibleLunchPoint.Date)
                                {
                                    isValidLunchEnd = false;
                                }
                                if (lunchStart.Date.Date != possibleLunchPoint.Date.Date)
                                {
                                    isValidLunchEnd = false;
                                }
                            }

                            // The points are narrowed to those strictly after the candidate and at
                            // or before the slot. Nothing is added when a point already sits
                            // exactly on the slot.
                            if (possibleLunchPoint == null || !isValidLunchEnd)
                            {
                                entryPoints = entryPoints.Where(x => x.Date <= findoffsetDate && x.Date > findDateWithOffsetAppliedFromConnectWise).ToArray();

                                var lunchPointsWithinWindow = entryPoints.FirstOrDefault(x => x.Date == findoffsetDate);

                                if (lunchPointsWithinWindow == null)
                                {
                                    // Both bounds checks pass when the window holds no clock
                                    // points. Otherwise, the earlier of the last two clock points
                                    // must be at or before the candidate, and the later must be at
                                    // or after the slot.
                                    bool isValidLunchStartTime = true, isValidLunchEndTime = true;

                                    // Ensure the complete date and time in db is equal to that we are going to add
                                    if (!entryPoints.Any(x => x.Date == findDateWithOffsetAppliedFromConnectWise))
                                    {
                                        // Ensure the new slot is bounded by ClockIn and ClockOut points
                                        isValidLunchStartTime = !entryPoints.Any(x => x.Type == CheckInType.ClockIn || x.Type == CheckInType.ClockOut) || entryPoints
                                            .Where(x => x.Type == CheckInType.ClockIn || x.Type == CheckInType.ClockOut)
                                            .OrderBy(x => x.Date).TakeLast(2)
                                            .Min(x => x.Date) <= findDateWithOffsetAppliedFromConnectWise;
                                    }

                                    // Ensure the complete date and time in db is equal to that we are going to add
                                    if (!entryPoints.Any(x => x.Date == findoffsetDate))
                                    {
                                        // Calculate the max date to apply to lunch end point
                                        var timeEntryMaxPointInDb = entryPoints.OrderBy(x => x.Date).LastOrDefault()?.Date;
                                        // When the ConnectWise start, converted by the offset
                                        // helper and taken as local time, is at or after the slot,
                                        // the slot moves up to that start.
                                        var timeEntryMinPointInCw = EmployeeHelper.GetDateWithConnectWiseTimeZoneOffsetApplied(timeEntry.Start);

                                        // If the time exceeds it assign the max to the point otherwise apply the point
                                        findoffsetDate = timeEntryMinPointInCw.ToLocalTime() >= findoffsetDate ? timeEntryMinPointInCw : findoffsetDate;

                                        // Ensure the new slot is bounded by ClockIn and ClockOut points
                                        isValidLunchEndTime = !entryPoints.Any(x => x.Type == CheckInType.ClockIn || x.Type == CheckInType.ClockOut) || entryPoints
                                            .Where(x => x.Type == CheckInType.ClockIn || x.Type == CheckInType.ClockOut)
                                            .OrderBy(x => x.Date).TakeLast(2)
                                            .Max(x => x.Date) >= findoffsetDate;
                                    }

                                    // This path stores and sends the same times: LunchStart one
                                    // minute after the slot and LunchEnd 30 minutes after that.
                                    findoffsetDate = findoffsetDate.AddMinutes(1);

                                    if (isValidLunchStartTime && isValidLunchEndTime)
                                    {
                                        await EmployeeHelper.SendTimeEntryCheckPointsToConnectWise(new[] { timeEntry }, new[] { findoffsetDate }, default);
                                        EmployeeHelper.AddTimeEntryCheckPointsToDb(new[] { timeEntry }, new[] { findoffsetDate }, new[] { CheckInType.LunchStart }, default);

                                        await EmployeeHelper.SendTimeEntryCheckPointsToConnectWise(new[] { timeEntry }, new[] { findoffsetDate.AddMinutes(30) }, default);
                                        EmployeeHelper.AddTimeEntryCheckPointsToDb(new[] { timeEntry }, new[] { findoffsetDate.AddMinutes(30) }, new[] { CheckInType.LunchEnd }, default);
                                    }
                                }
                            }
                        }

                        #endregion

                        #region Second pass
                        // Entries and points are read from the database again, so the second pass
                        // works from what is stored now rather than from the lists loaded before
                        // the repairs.
                        allTimeEntries = await dbEfUnencrypted.TimeEntries.Where(x => x.AccountID == accountId).ToArrayAsync();
                        allTimeEntryIds = allTimeEntries.Select(x => (long)x.Id).ToArray();
                        timeEntryPoints = await dbEfUnencrypted.TimeEntryPoints.Where(x => allTimeEntryIds.Contains(x.TimeEntry.Id)).ToArrayAsync();
                        foreach (var timeEntry in allTimeEntries)
                        {
                            timeEntry.TimeEntryPoints = timeEntryPoints.Where(x => x.TimeEntryId == timeEntry.Id).ToArray();
                        }

                        // Compact time entry points together by converting them into a list of object
                        var compactEntries = new List<dynamic>();
                        // Each point yields a row whose clockIn or clockOut is set when its type
                        // matches, with everything else null. Each LunchStart also yields a row
                        // holding its time and the first LunchEnd on the same date.
                        foreach (var allTimeEntry in allTimeEntries)
                        {
                            compactEntries.AddRange(allTimeEntry.TimeEntryPoints.Select(x => new
                            {
                                accountId,
                                cwIdentifier,
                                peerId,
                                lunchStart = (DateTimeOffset?)null,
                                lunchEnd = (DateTimeOffset?)null,
                                clockIn = x.Type == CheckInType.ClockIn ? (DateTimeOffset?)x.Date : null,
                                clockOut = x.Type == CheckInType.ClockOut ? (DateTimeOffset?)x.Date : null,
                            }));
                            compactEntries.AddRange(
                                allTimeEntry.TimeEntryPoints.Where(x => x.Type == CheckInType.LunchStart)
                                    .Select(x => new
                                    {
                                        accountId,
                                        cwIdentifier,
                                        peerId,
                                        lunchStart = (DateTimeOffset?)x.Date,
                                        lunchEnd = allTimeEntry.TimeEntryPoints.FirstOrDefault(y => y.Date.Date == x.Date.Date && y.Type == CheckInType.LunchEnd)?.Date,
                                        clockIn = (DateTimeOffset?)null,
                                        clockOut = (DateTimeOffset?)null,
                                    }));
                        }
                        // Rows are grouped by the calendar date of clockIn, clockOut or
                        // lunchStart. Rows with none of these set fall into a single null-date
                        // group. Each day keeps the first non-null value of each field, and days
                        // are ordered by their earliest value.
                        var groupCompactEntries = compactEntries.GroupBy(x => (x.clockIn ?? x.clockOut ?? x.lunchStart)?.Date)
                            .Select(x => new
                            {
                                accountId,
                                cwIdentifier,
                                peerId,
                                clockIn = x.FirstOrDefault(y => y.clockIn.HasValue)?.clockIn,
                                clockOut = x.FirstOrDefault(y => y.clockOut.HasValue)?.clockOut,
                                lunchStart = x.FirstOrDefault(y => y.lunchStart.HasValue)?.lunchStart,
                                lunchEnd = x.FirstOrDefault(y => y.lunchEnd.HasValue)?.lunchEnd,
                            })
                            .OrderBy(x => x.clockIn ?? x.clockOut ?? x.lunchStart ?? x.lunchEnd)
                            .ToList();

                        //Ensure each day has a matching day in ConnectWise
                        var copy = groupCompactEntries.ToArray();
                        // The loop runs over a copy because removing items from a list while
                        // enumerating that same list throws. Days with no ConnectWise entry
                        // starting on the same local date are dropped.
                        foreach (var entry in copy)
                        {
                            var date = (entry.clockIn ?? entry.clockOut ?? entry.lunchStart ?? entry.lunchEnd)?.Date;
                            var matchingCwentry = allCwTimeEntries.FirstOrDefault(x => x.Start.ToLocalTime().Date == date);

                            if (matchingCwentry == null)
                            {
                                groupCompactEntries.Remove(entry);
                            }
                        }

                        // Populate missing Lunch Start and Lunch End Entries
                        foreach (var item in groupCompactEntries)
                        {
                            var date = (item.clockIn ?? item.clockOut ?? item.lunchStart ?? item.lunchEnd)?.Date;
                            var matchingCwentry = allCwTimeEntries.FirstOrDefault(x => x.Start.ToLocalTime().Date == date);

                            if (matchingCwentry != null)
                            {
                                // Only days with neither a lunch start nor a lunch end get a lunch
                                // end. The minutes are half of the clock-in's hours; for example,
                                // 8 hours gives 240 minutes after the lunch start.
                                if (item.lunchStart == null && item.lunchEnd == null)
                                {
                                    var lunchBreakOfThirtyMinutes = item.clockIn.Value.GetHours().Hours * 60 / 2;

                                    // Lunch Points
                                    foreach (var mendEntry in mendTimeEntries)
                                    {
                                        var lunchStart = mendEntry.TimeEntryPoints
                                         .FirstOrDefault(x => x.Type == CheckInType.LunchStart && x.Date.Date == mendEntry.Date.Date);
                                        var lunchEnd = mendEntry.TimeEntryPoints
                                            .FirstOrDefault(x => x.Type == CheckInType.LunchEnd && x.Date.Date == mendEntry.Date.Date);

                                        var lunchOut = mendEntry.TimeEntryPoints
                                            .FirstOrDefault(x => lunchEnd != null && x.Date > lunchEnd.Date &&
                                            x.Type == CheckInType.LunchOut && x.Date.Date == mendEntry.Date.Date);

                                        // Only mend entries dated on this day are used. An entry
                                        // whose lunch start falls on another date is skipped.
                                        if (mendEntry.Date.Date != date)
                                        {
                                            continue;
                                        }
                                        if (mendEntry.Date.Date != lunchStart.Date.Date)
                                        {
                                            // There is a ClockIn two days prior, that never ended.
                                            // I have taken care of this one in the first pass.
                                            continue;
                                        }
                                        // A synthetic lunch end replaces the recorded one unless a
                                        // LunchOut follows it on the same date.
                                        if (lunchOut == null)
                                        {
                                            lunchEnd = new TimeEntryPointsEntity
                                            {
                                                Date = lunchStart.Date.AddMinutes(lunchBreakOfThirtyMinutes),
                                                Type = CheckInType.LunchEnd
                                            };
                                        }
                                        // ConnectWise gets the offset-shifted lunch end plus one
                                        // minute, and the database gets the unshifted lunch end
                                        // plus one minute, as LunchEnd.
                                        var offsetDateFromEmployeePerspective = EmployeeHelper.GetDateWithConnectWiseTimeZoneOffsetApplied(lunchEnd.Date);

                                        Console.WriteLine($"Timeentry Date: {mendEntry.Date.ToLocalTime()} - Start Date: {matchingCwentry.Start.ToLocalTime()}");

                                        // Inject lunchEnd
                                        await EmployeeHelper.SendTimeEntryCheckPointsToConnectWise(new[] { mendEntry }, new[] { offsetDateFromEmployeePerspective.AddMinutes(1) }, default);
                                        EmployeeHelper.AddTimeEntryCheckPointsToDb(new[] { mendEntry }, new[] { lunchEnd.Date.AddMinutes(1) }, new[] { CheckInType.LunchEnd }, default);
                                    }
                                }
                            }
                        }

                        #endregion

                        // The employee's first-name setting and each mend comment are written at
                        // error level.
                        LoggerProxy.Default.Error($"Employee Name: {employee.FirstOrDefault(x => x.Name == $"{ApplicationSettingsConstants.CheckInEmployee}_FirstName")}");
                        foreach (var mendComment in mendComments)
                        {
                            LoggerProxy.Default.Error(mendComment);
                        }

                        // A notification is sent only when the first pass produced comments. The
                        // message holds the first name and account id, the count lines joined by
                        // newlines, and then the comments. Neither Aggregate call receives an
                        // empty list here.
                        if (mendComments.Count > 0)
                        {
                            var employeeName = employee.FirstOrDefault(x => x.Name == $"{ApplicationSettingsConstants.CheckInEmployee}_FirstName");
                            var template = await ConnectWiseManager.GetSystemCommunicationTemplateForClearingHouse();
                            var extraMarkup = $"{employeeName?.StringValue} (PeerId={accountId}):{Environment.NewLine}";
                            extraMarkup += mendMessageItems.Aggregate((i, j) => $"{i}{Environment.NewLine}{j}");
                            extraMarkup += $"{Environment.NewLine}{mendComments.Aggregate((i, j) => $"{i}{Environment.NewLine}{j}")}";
                            await CommunicationsManager.SendSystemNotificationToClearingHouseAsync(employeeName?.StringValue ?? $"Employee {accountId}", extraMarkup, template, this._Security.Token);
                        }
                    }

                    // The job is deleted only after every employee has been processed. Any
                    // exception above skips this step.
                    await SchedulerManager.DeleteJobAndClearRootCacheAsync("CheckInMendJob", null);
                }
            }
        }

        /// <summary>
        /// Calls CheckOutOnce until it returns null. Each processed entry must stop matching the
        /// open-entry query afterwards, or the loop keeps returning that entry.
        /// </summary>
        public async Task CheckOut(int accountId)
        {
            while (true)
            {
                var check = await this.CheckOutOnce(accountId);
                if (check == default(TimeEntriesEntity))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Finds the account's first entry with no EndDate and handles it only when its Date is not
        /// today's UTC date. Entries opened today are left alone, and null is returned. Otherwise,
        /// checkout points are written and the entry is returned so that the caller loops again.
        /// </summary>
        public async Task<TimeEntriesEntity> CheckOutInternal(EnterpriseServerContext dbEfContext, int accountId, DateTimeOffset? checkOutDateTime = null)
        {
            var openEntry = await dbEfContext.TimeEntries.FirstOrDefaultAsync(x => x.AccountID == accountId && x.EndDate == null);
            if (openEntry is not null && DateTime.UtcNow.Date != openEntry.Date.Date)
            {
                // The latest point by Date serves as the anchor. When no point is later than it,
                // the checkout is placed 30 minutes after it; for example, a last point at 17:00
                // gives 17:30.
                var checkPointDate = checkOutDateTime ?? DateTimeOffset.UtcNow;
                var lunchPoint = await dbEfContext.TimeEntryPoints.Where(x => x.TimeEntry == openEntry)
                                .OrderByDescending(p => p.Date)
                                .FirstOrDefaultAsync();
                var lastTimeEntryPoints = await dbEfContext.TimeEntryPoints.Where(x => x.TimeEntry == openEntry && x.Date > lunchPoint.Date).ToArrayAsync();

                if (lastTimeEntryPoints.Length == 0)
                {
                    checkPointDate = lunchPoint.Date.AddMinutes(30);
                }

                // The unlock time comes from the check-in cache under the check-in auth token, and
                // defaults to now. A checkout earlier than the unlock time is moved to the unlock
                // time plus 19 hours; for example, 09:00 becomes 04:00 the next day.
                if (!CacheManager.TryGet(CacheContainerConstants.CheckInContainerName, EmployeeAuthInfo.CheckInAuthToken, out DateTimeOffset checkinUnlockDateTimeOffset))
                {
                    checkinUnlockDateTimeOffset = DateTimeOffset.Now;
                }

                if (checkPointDate < checkinUnlockDateTimeOffset)
                {
                    checkPointDate = checkinUnlockDateTimeOffset.AddHours(19);
                }

                // Runs under the service token, then switches to the employee's user. The member
                // setting calls below therefore act for that employee.
                await ImpersonationHelper.ExecuteWithImpersonationAsync(this._Security.Token, async () =>
                {
                    await ImpersonationHelper.SwitchToUserAsync(this._Security.Token, accountId);

                    var timeZoneId = openEntry.TimeZoneID;
                    // TimeZoneID is used as a whole-hour offset. For example, -5 moves the start
                    // to UTC-05:00 before its date is compared.
                    var startDateTimeOffset = openEntry.StartDate.ToOffset(TimeSpan.FromHours(timeZoneId));
                    if (openEntry.EndDate == null)
                    {
                        // Every member setting's PtoTargetCompletedHours is reset to 0, stamped
                        // with the checkout time. All updates run at once, and the code waits for
                        // them all.
                        var settings = await ConnectWiseManager.GetAllMemberSettingsAsync();
                        var tasks = settings.Select(setting => setting.UpdateSettingAsync(ApplicationSettingsConstants.PtoTargetCompletedHours, 0, checkPointDate));
                        await Task.WhenAll(tasks);

                        // A checkout on a later date, in the entry's offset, splits the day. The
                        // entry gets ClockOut at 23:59 on the start date, ClockIn at midnight,
                        // LunchOut at 00:30 and LunchIn at 01:00 on the next day. Each point goes
                        // through the offset helper before the zone is applied.
                        if (startDateTimeOffset.Date != checkPointDate.ToOffset(TimeSpan.FromHours(timeZoneId)).Date)
                        {
                            // Clock Out on the day after clock in.
                            var clockOut = EmployeeHelper.GetDateWithConnectWiseTimeZoneOffsetApplied(openEntry.StartDate.Date.AddHours(24).AddMinutes(-1));

                            // The target offset is TimeZoneID hours plus the helper's offset; for
                            // example, 2 and +01:00 give +03:00. ToOffset keeps the instant and
                            // changes only the clock time, and that clock time is what gets
                            // stored.
                            var clockOutToTimeZone = TimeSpan.FromHours(timeZoneId).Add(clockOut.Offset);
                            clockOut = clockOut.ToOffset(clockOutToTimeZone);
                            EmployeeHelper.AddTimeEntryCheckPointsToDb(new[] { openEntry }, new[] { clockOut.DateTime }, new[] { CheckInType.ClockOut }, default);

                            // Clock In the next day
                            var clockIn = EmployeeHelper.GetDateWithConnectWiseTimeZoneOffsetApplied(openEntry.StartDate.Date.AddHours(24));
                            var clockInToTimeZone = TimeSpan.FromHours(timeZoneId).Add(clockIn.Offset);
                            clockIn = clockIn.ToOffset(clockInToTimeZone);
                            EmployeeHelper.AddTimeEntryCheckPointsToDb(new[] { openEntry }, new[] { clockIn.DateTime }, new[] { CheckInType.ClockIn }, default);

                            // Lunch times
                            var clockOutOfLunch = EmployeeHelper.GetDateWithConnectWiseTimeZoneOffsetApplied(
                                openEntry.StartDate.Date.AddHours(20 + 4).AddMinutes(30));
                            clockOutOfLunch = clockOutOfLunch.ToOffset(clockInToTimeZone);

                            EmployeeHelper.AddTimeEntryCheckPointsToDb(new[] { openEntry }, new[] { clockOutOfLunch.DateTime }, new[] { CheckInType.LunchOut }, default);

                            var clockInFromLunch = EmployeeHelper.GetDateWithConnectWiseTimeZoneOffsetApplied(
                                openEntry.StartDate.Date.AddHours(20 + 5));
                            // The lunch return is shown in the clock-out's offset, while the lunch
                            // leave uses the clock-in's offset.
                            clockInFromLunch = clockInFromLunch.ToOffset(clockOutToTimeZone);

                            EmployeeHelper.AddTimeEntryCheckPointsToDb(new[] { openEntry }, new[] { clockInFromLunch.DateTime }, new[] { CheckInType.LunchIn }, default);
                        }
                        else
                        {
                            // Normal day
                            EmployeeHelper.AddTimeEntryCheckPointsToDb(new[] { openEntry }, new[] { checkPointDate.UtcDateTime }, new[] { CheckInType.ClockOut }, default);
                        }
                    }
                });

                // Returning the entry tells CheckOut to look for another open entry for the same
                // account.
                return openEntry;
            }
            return default(TimeEntriesEntity);
        }

        /// <summary>
        /// Returns the account id resolved from the current security context.
        /// </summary>
        public async Task<long> GetEmployeeIdentifierAsync()
        {
            return await SecurityContextHelper.GetAccountIdAsync();
        }

        /// <summary>
        /// Loads every location row, then picks the first one the current token may access by
        /// SubjectId. Returns true only when such a row existed and its heartbeat was saved.
        /// </summary>
        public async Task<bool> TryUpdateLastHearbeatAsync()
        {
            var token = SecurityContextHelper.GetJwtTokenString();
            using (var dbEfContext = new EnterpriseServerContext())
            {
                var currentEmployeeLocation = (await dbEfContext.CheckInEmployeeLocations.ToListAsync()).FirstOrDefault(x => SecurityContextHelper.SecurityTokenCanAccessEntityWithAccountId(token, x.SubjectId));
                if (currentEmployeeLocation != null)
                {
                    currentEmployeeLocation.LastHeartbeat = DateTimeOffset.UtcNow;
                    await dbEfContext.SaveChangesAsync();
                    return true;
                }
                return false;
            }
        }

        public async Task<bool> UpdateLocationAsync(string latitude, string longitude)
        {
            var token = SecurityContextHelper.GetJwtTokenString();
            var securityToken = SecurityContextHelper.DecodeSecurityToken(token);
            using (var dbEfContext = new EnterpriseServerContext())
            {
                var currentEmployeeLocation = (await dbEfContext.CheckInEmployeeLocations.ToListAsync()).FirstOrDefault(x => SecurityContextHelper.SecurityTokenCanAccessEntityWithAccountId(token, x.SubjectId));
                if (currentEmployeeLocation == null)
                {
                    currentEmployeeLocation = new CheckInEmployeeLocationEntity
                    {
                        AccountID = securityToken.AccountId,
                        Latitude = Convert.ToDouble(latitude),
                        Longitude = Convert.ToDouble(longitude)
                    };
                    dbEfContext.CheckInEmployeeLocations.Add(currentEmployeeLocation);
                }
                else
                {
                    currentEmployeeLocation.Latitude = Convert.ToDouble(latitude);
                    currentEmployeeLocation.Longitude = Convert.ToDouble(longitude);
                }

                await dbEfContext.SaveChangesAsync();

                return true;
            }
        }

        /// <summary>
        /// Returns every stored location, with no filtering by caller.
        /// </summary>
        public async Task<List<CheckInEmployeeLocationEntity>> GetEmployeeLocationsAsync()
        {
            using (var dbEfContext = new EnterpriseServerContext())
            {
                return await dbEfContext.CheckInEmployeeLocations.ToListAsync();
            }
        }

        /// <summary>
        /// Loads ConnectWise employees twice: once with the stored query options, and once with
        /// temporary options that bypass the options cache. The second list is used only for the
        /// hours calculation. Settings employees are then matched and synced, and given weekly
        /// worked and possible hours. Names are taken from the member whose Identifier matches the
        /// LoginName, ignoring case.
        /// </summary>
        public async Task<GetEmployeesAsyncResponse> GetEmployeesAsync(DataQueryOptions queryOptions)
        {
            var employeesFromSettings = EmployeeHelper.GetEmployeesFromSettings();

            // Employee records from the settings that are missing a PeerId.
            var missingAccountIds = employeesFromSettings.Where(x => x.PeerId == null).Select(x => x.AccountId).ToList();

            // Hold the queryOptions in a temporary variable since we don't want to put them in the store for this process.
            var queryOptionsTemporary = new DataQueryOptions();
            queryOptionsTemporary.IgnoreQueryOptionsCacheStore = true;

            var employees = await ConnectWiseManager.GetEmployeesAsync();
            var employeesForHours = await ConnectWiseManager.GetEmployeesAsync(queryOptionsTemporary);

            var databaseEmployees = await ConnectWiseManager.GetEmployeesAsDatabaseEntitiesAsync();

            // Sync existing employees against ConnectWise data and unlock status.
            var accountIdMatchedToConnectWiseUserId = await EmployeeHelper.SyncEmployeesWithConnectWiseUnlockStatusAsync(employees, databaseEmployees, missingAccountIds);

            // Fetch actual hours worked for the current week.
            var weeklyActualHoursPerConnectWiseMemberRecId = await ConnectWiseManager.GetMemberWeeklyActualHoursDataAsync();

            var employeesWithHoursWorked = employeesFromSettings.Select(x =>
            {
                var hoursWorked = EmployeeHelper.GetDatabaseEmployeeWeeklyUsedHours(
                    accountIdMatchedToConnectWiseUserId,
                    weeklyActualHoursPerConnectWiseMemberRecId,
                    employeesForHours,
                    databaseEmployees,
                    x.AccountId);

                return new
                {
                    x,
                    hoursWorked
                };
            }).Select(x =>
            {
                return new TalleRex.Providers.Base.HostedSolution.ExchangeAccount
                {
                    AccountId = x.x.AccountId,
                    AccountName = x.x.AccountName,
                    DisplayName = x.x.DisplayName,
                    Email = x.x.Email,
                    LoginName = x.x.LoginName,
                    UserPrincipalName = x.x.UserPrincipalName,
                    HideFromLocator = x.x.HideFromLocator,
                    HoursWorked = x.hoursWorked.Worked, // TimeSpan of HH:mm
                    HoursPossible = x.hoursWorked.Possible, // TimeSPan of HH:mm
                    TimeEntries = null,
                    WeeklyPtoCredit = null,
                };
            }).Select(x =>
            {
                // On a match, AccountName carries the member's last name and DisplayName carries
                // the first name.
                var matchingEmployee = employees.FirstOrDefault(m => m.Identifier.Equals(x.LoginName, StringComparison.OrdinalIgnoreCase));
                if (matchingEmployee != null)
                {
                    x.AccountName = matchingEmployee.LastName;
                    x.DisplayName = matchingEmployee.FirstName;
                }
                return x;
            }).ToList();

            var result = new GetEmployeesAsyncResponse();
            // Count is the number of account-to-ConnectWise matches, not the number of items
            // returned.
            result.Count = accountIdMatchedToConnectWiseUserId.Count;
            result.Items = queryOptions.BuildOrderByQueryWithFieldMappings(employeesWithHoursWorked).ToArray();
            return result;
        }

        /// <summary>
        /// Marks each listed employee as locked when a locked-week row exists for that account. The
        /// row's week start date must equal the result's WeekStart.
        /// </summary>
        public async Task<GetEmployeesAsyncResponse> GetEmployeesWithCompletionStatusAsync(DataQueryOptions queryOptions)
        {
            var result = await GetEmployeesAsync(queryOptions);

            var employeeIds = result.Items.Select(x => (int)x.AccountId).ToArray();
            var weekStart = result.WeekStart;

            using var context = new EnterpriseServerContext();
            var lockedEmployeeIds = await context.EmployeeLockedWeeks
                .Where(x => x.WeekStartDate.Date == weekStart && employeeIds.Contains(x.AccountId))
                .Select(x => x.AccountId)
                .ToArrayAsync();

            foreach (var item in result.Items)
            {
                item.IsLockedByCompletionStatus = lockedEmployeeIds.Contains((int)item.AccountId);
            }

            return result;
        }

        /// <summary>
        /// Follows the same sync and hours chain as GetEmployeesAsync, but for a single account and
        /// without passing the missing-PeerId list to the sync.
        /// </summary>
        public async Task<EmployeeWeeklyUsedHours> GetEmployeeUsedHoursAsync(int accountId)
        {
            var employees = await ConnectWiseManager.GetEmployeesAsync();
            var ptoDays = await ConnectWiseManager.GetApprovedPtoAsync();
            var employeeFromSettings = EmployeeHelper.GetEmployeesFromSettings();
            var queryOptionsTemporary = new DataQueryOptions { IgnoreQueryOptionsCacheStore = true };

            var employeesForHours = await ConnectWiseManager.GetEmployeesAsync(queryOptionsTemporary);
            var databaseEmployees = await ConnectWiseManager.GetEmployeesAsDatabaseEntitiesAsync();
            var accountIdMatchedToConnectWiseUserId = await EmployeeHelper.SyncEmployeesWithConnectWiseUnlockStatusAsync(employees, databaseEmployees);
            var weeklyActualHoursPerConnectWiseMemberRecId = await ConnectWiseManager.GetMemberWeeklyActualHoursDataAsync();

            return EmployeeHelper.GetDatabaseEmployeeWeeklyUsedHours(
                accountIdMatchedToConnectWiseUserId,
                weeklyActualHoursPerConnectWiseMemberRecId,
                employeesForHours,
                databaseEmployees,
                accountId);
        }

        /// <summary>
        /// The week starts on the Sunday of the current application time. The locker is the
        /// security context's account, then the JWT's account, then "system" when neither is
        /// available.
        /// </summary>
        public async Task LockEmployeeWeekAsync(int employeeId)
        {
            var weekStartDate = AppTime.Now.StartOfWeek(DayOfWeek.Sunday);
            var accountId = this._Security.AccountId ?? SecurityContextHelper.GetAccountIdFromJwtToken();
            var lockedBy = accountId?.ToString() ?? "system";

            await EmployeeHelper.LockEmployeeWeekAsync(employeeId, weekStartDate, lockedBy);
        }

        /// <summary>
        /// Locks all given employees for the same Sunday-based week, recording the same locker
        /// identity as the single lock.
        /// </summary>
        public async Task BulkLockEmployeeWeeksAsync(int[] employeeIds)
        {
            var weekStartDate = AppTime.Now.StartOfWeek(DayOfWeek.Sunday);
            var accountId = this._Security.AccountId ?? SecurityContextHelper.GetAccountIdFromJwtToken();
            var lockedBy = accountId?.ToString() ?? "system";

            await EmployeeHelper.BulkLockEmployeeWeeksAsync(employeeIds, weekStartDate, lockedBy);
        }

        /// <summary>
        /// Removes the lock for one employee for the week starting on the current Sunday.
        /// </summary>
        public async Task UnlockEmployeeWeekAsync(int employeeId)
        {
            var weekStartDate = AppTime.Now.StartOfWeek(DayOfWeek.Sunday);
            await EmployeeHelper.UnlockEmployeeWeekAsync(employeeId, weekStartDate);
        }

        /// <summary>
        /// Removes every employee's lock for the week starting on the current Sunday.
        /// </summary>
        public async Task UnlockAllEmployeeWeeksAsync()
        {
            var weekStartDate = AppTime.Now.StartOfWeek(DayOfWeek.Sunday);
            await EmployeeHelper.UnlockAllEmployeeWeeksAsync(weekStartDate);
        }

        /// <summary>
        /// Returns an empty result when the JWT carries no account id, or when that account is not
        /// a settings employee with a UserPrincipalName. Otherwise, the peer id resolved from the
        /// UserPrincipalName is used to fetch that month's hours.
        /// </summary>
        public Task<AccountPtoHoursDto> GetPtoHoursByMonthAsync(int month, int year)
        {
            var accountId = SecurityContextHelper.GetAccountIdFromJwtToken();
            if (accountId == null)
            {
                return Task.FromResult(new AccountPtoHoursDto());
            }

            var employees = EmployeeHelper.GetEmployeesFromSettings();
            var employee = employees.FirstOrDefault(x => x.AccountId == accountId.Value);

            if (employee == null || string.IsNullOrEmpty(employee.UserPrincipalName))
            {
                return Task.FromResult(new AccountPtoHoursDto());
            }

            var peerId = EmployeeHelper.GetPeerIdOfEmployee(employee.UserPrincipalName);
            return CheckInManager.GetEmployeeHoursByMonthAsync(peerId, month, year);
        }
    }
}
