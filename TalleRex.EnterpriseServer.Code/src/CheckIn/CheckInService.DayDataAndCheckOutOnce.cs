/*
 * Helpers for a check-in service. One helper totals a single day's hours from a check-in period,
 * using three sources: local time entries, ConnectWise entries and approved PTO. Two helpers
 * format those totals as text. CheckOutOnce appends a check-out point to an account's latest
 * check-in entry and then reloads that entry. AddOrUpdateTimeEntry stores a time entry's own
 * fields and stamps it with the current user as editor.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Common.Extensions;

// ReSharper disable PossibleMultipleEnumeration

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class CheckInService : ICheckInService
    {
        /// <summary>
        /// Returns the day's totals in this order: local entries without lunch, ConnectWise hours,
        /// then PTO hours. A missing collection contributes zero.
        /// </summary>
        private static (TimeSpan, TimeSpan, TimeSpan) GetDayData(CheckInPeriod period, DateTimeOffset day)
        {
            var dayStart = day.Date;
            // The last tick of the day, so the inclusive range from dayStart to dayEnd covers the
            // whole calendar day.
            var dayEnd = day.Date.AddDays(1).AddTicks(-1);
                
            // An entry counts only toward the day its StartDate falls on, even if it runs past
            // midnight.
            var timeEntriesTimeSpan = period.TimeEntries?
                .Where(t => t.StartDate >= dayStart && t.StartDate <= dayEnd)
                .Sum(t => t.GetHoursWithoutLunch()) ?? TimeSpan.Zero;
                
            var connectWiseTimeSpan = period.ConnectWiseTimeEntries?
                .Where(t => t.TimeStart >= dayStart && t.TimeStart <= dayEnd)
                .Sum(t => t.GetHours()) ?? TimeSpan.Zero;
                
            var connectWiseTimeEntriesTimeSpan = connectWiseTimeSpan;
                
            // A null PTO list, or a null Days list inside a PTO span, is treated as empty. Days
            // are matched on their date component only.
            var ptoSpan = (period.LocalApprovedPto ?? Array.Empty<ApprovedPtoSpan>())
                .SelectMany(p => p.Days ?? Array.Empty<PtoDayHours>())
                .Where(d => d.Date.Date == dayStart)
                .Aggregate(TimeSpan.Zero, (acc, d) => acc + d.Hours);

            return new ValueTuple<TimeSpan, TimeSpan, TimeSpan>(timeEntriesTimeSpan, connectWiseTimeEntriesTimeSpan, ptoSpan);
        }

        private static string TimeSpanToHoursString(TimeSpan timeSpan)
        {
            // Zero gives an empty string. Whole hours are not capped at 24, so 26h 5m gives
            // "26:05" and 1.5h gives "1:30".
            return timeSpan == TimeSpan.Zero ? string.Empty : $"{(int)timeSpan.TotalHours}:{timeSpan.Minutes:00}";
        }

        private static string TimeSpanToLongString(TimeSpan timeSpan)
        {
            // Hours are floored and padded to at least two digits: 1h 2m 3s gives "01:02:03", and
            // 100h gives "100:00:00".
            var hours = Convert.ToInt32(Math.Floor(timeSpan.TotalHours)).ToString("00");
            var minutes = timeSpan.Minutes.ToString("00");
            var seconds = timeSpan.Seconds.ToString("00");

            return $"{hours}:{minutes}:{seconds}";
        }
        
        private async Task<TimeEntriesEntity?> CheckOutOnce(int accountId, DateTimeOffset? checkOutTime = null)
        {
            await using var db = _dbContextFactory.Create();
            
            // Picks the account's check-in entry with the latest StartDate, after
            // FilterDeclinedTimeEntryPointsQuery is applied.
            var checkIn = await db.TimeEntries
                .Include(x => x.TimeEntryPoints)
                .ThenInclude(x => x.TimeEntryLinks)
                .Include(x => x.TimeEntryPoints)
                .ThenInclude(x => x.CheckInApprovalRequests)
                .Where(t => t.AccountId == accountId && t.Type == (int)TimeEntryType.CheckIn)
                .FilterDeclinedTimeEntryPointsQuery()
                .OrderBy(t => t.StartDate)
                .LastOrDefaultAsync();
            
            // With no check-in, nothing is written, and the caller receives null.
            if (checkIn == null)
            {
                _taskManager.Write($"User {accountId} haven't Checked In, so can't Check Out");
                return null;
            }
            
            var timeEntryDate = checkOutTime ?? DateTimeOffset.Now;
            
            _taskManager.Write($"User {accountId} will be Checked Out at {timeEntryDate.ToLocalString()}" +
                      $" from TimeEntry {checkIn.Id}, {checkIn.StartDate.ToLocalString()}, {checkIn.Type}");
            
            // An explicit check-out time records the current user as editor. Without one, the
            // current time is used and the editor fields stay null.
            var needAgentId = checkOutTime != null;
            
            var timeEntryPoint = new TimeEntryPoint
            {
                TimeEntryId = checkIn.Id,
                Date = timeEntryDate,
                EditorId = needAgentId ? _securityContext.User.UserId : (int?)null,
                EditorName = needAgentId ? await GetEditorName(_securityContext.User.UserId) : null,
                Type = TimeEntryPointType.CheckOut
            };
            
            await EditTimeEntryPoint(timeEntryPoint);
            await db.SaveChangesAsync();

            // Reloads the entry with its points, each point's editor, links and approval requests.
            // FirstAsync throws if the entry no longer exists.
            return await db.TimeEntries
                .Include(t => t.TimeEntryPoints)
                .ThenInclude(p => p.Editor)
                .Include(t => t.TimeEntryPoints)
                .ThenInclude(p => p.TimeEntryLinks)
                .Include(t => t.TimeEntryPoints)
                .ThenInclude(p => p.CheckInApprovalRequests)
                .FirstAsync(t => t.Id == checkIn.Id);
        }
        
        /// <summary>
        /// Returns the stored entry's Id, which is newly generated on insert.
        /// </summary>
        private async Task<int> AddOrUpdateTimeEntry(TimeEntry timeEntry)
        {
            var timeEntryEntity = timeEntry.ToTimeEntriesEntity();
            // Clears the Editor navigation, leaving EditorId as the value set on the next line.
            timeEntryEntity.Editor = null!;
            timeEntryEntity.EditorId = _securityContext.User.UserId;
            timeEntryEntity.LastUpdated = DateTimeOffset.Now;
            
            // Time entry points must go through AddOrUpdateTimeEntryPoint. Here they only trigger
            // a warning and are removed from the input object.
            if (timeEntry.TimeEntryPoints?.Any() == true)
            {
                _taskManager.WriteWarning("Skip adding Time Entry Point, use AddOrUpdateTimeEntryPoint method to do it.");
                timeEntry.TimeEntryPoints = null;
            }
            
            _taskManager.Write($"Adding or updating Time Entry {timeEntry.Id}");
            
            await using var db = _dbContextFactory.Create();
            // A positive Id is treated as an existing row and updated. Zero or a negative Id
            // inserts a new row.
            var dbTimeEntry = timeEntryEntity.Id > 0 ? db.TimeEntries.Update(timeEntryEntity) : db.TimeEntries.Add(timeEntryEntity);
            await db.SaveChangesAsync();
            
            _taskManager.Write($"Added or updated Time Entry {dbTimeEntry.Entity.Id}");
            return dbTimeEntry.Entity.Id;
        }
    }
}
