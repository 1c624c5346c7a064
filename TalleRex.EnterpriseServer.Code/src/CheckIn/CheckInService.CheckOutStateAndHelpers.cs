/*
 * Helpers for the check-in service that turn stored time entries into DTOs, work out worked, lunch
 * and per-point durations, keep a point's links in sync, mark an entry as checked out, resolve
 * editor and account names, and send check-in notification mail. Helpers that query the database
 * each create and dispose their own context from _dbContextFactory. The static duration helpers
 * read only the TimeEntryPoints already loaded on the entity passed in, so callers must load the
 * points first. Each decision and step is logged through _taskManager.Write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class CheckInService : ICheckInService
    {

        /// <summary>
        /// Changes only the tracked entity and does not save, so the caller's context must persist
        /// the change. Each field is written and logged only when it differs, so repeating a call
        /// with the same date and type logs nothing.
        /// </summary>
        private void SetCheckOutState(TimeEntriesEntity dbTimeEntry, DateTimeOffset checkOutDate, string reason)
        {
            if (dbTimeEntry.EndDate != checkOutDate)
            {
                _taskManager.Write($"Changing Time Entry end date to {checkOutDate.ToLocalString()} because {reason}");
                dbTimeEntry.EndDate = checkOutDate;
            }

            if (dbTimeEntry.Type != (int)TimeEntryPointType.CheckOut)
            {
                _taskManager.Write($"Changing Time Entry type to CheckOut because {reason}");
                dbTimeEntry.Type = (int)TimeEntryPointType.CheckOut;
            }
        }
        /// <summary>
        /// Replaces a point's links with the customers and tickets given, and writes only when the
        /// set differs from what is stored.
        /// </summary>
        private async Task UpdateTimeEntryLinks(int pointId, List<CheckInCustomer> customers, List<CheckInTicket> tickets)
        {
            // Combine and deduplicate entity links built from the incoming DTOs.
            List<TimeEntryLinksEntity> links = EsMapper.ToList<CheckInCustomer, TimeEntryLinksEntity>(customers, EsMapper.ToTimeEntryLinksEntity)
                .Union(EsMapper.ToList<CheckInTicket, TimeEntryLinksEntity>(tickets, EsMapper.ToTimeEntryLinksEntity))
                .ToList();

            // This context is separate from any context the caller holds, so the save below
            // commits on its own.
            await using EnterpriseServerContext db = _dbContextFactory.Create();

            // Load the parent point with its existing links in a single query.
            TimeEntryPointsEntity dbPoint = db.TimeEntryPoints
                .Include(t => t.TimeEntryLinks)
                .Single(t => t.Id == pointId);

            // Skipping the write when the sets match avoids an update that would change nothing.
            if (CheckInExtensions.LinksEqual(dbPoint.TimeEntryLinks, links))
            {
                _taskManager.Write($"Links equals. {dbPoint.TimeEntryLinks.Count} = {links.Count}");
                return;
            }

            _taskManager.Write($"Links are changed, TimeEntryPoint will be updated in db. {dbPoint.TimeEntryLinks.Count} = {links.Count}");
            // The collection is replaced, not merged, so links missing from the incoming lists are
            // no longer attached to the point.
            dbPoint.TimeEntryLinks = links;

            db.TimeEntryPoints.Update(dbPoint);
            await db.SaveChangesAsync();
        }

        /// <summary>
        /// Returns null for null input. The entity must have its points loaded with their
        /// TimeEntryLinks and CheckInApprovalRequests. Every point costs an editor lookup plus
        /// ticket and customer lookups, each awaited one after another.
        /// </summary>
        private async Task<TimeEntry> ToTimeEntry(TimeEntriesEntity dbCheckIn)
        {
            if (dbCheckIn == null)
            {
                return null;
            }
            var checkIn = dbCheckIn.ToTimeEntry();
            checkIn.EditorName = await GetEditorName(dbCheckIn.EditorId);

            foreach (TimeEntryPoint checkPoint in checkIn.TimeEntryPoints)
            {
                // Matches each mapped point back to its entity by Id; Single throws if the id is
                // missing or appears twice.
                TimeEntryPointsEntity dbPoint = dbCheckIn.TimeEntryPoints.Single(c => c.Id == checkPoint.Id);
                checkPoint.EditorName = await GetEditorName(dbPoint.EditorId);

                checkPoint.Tickets = await CheckInExtensions.GetTickets(dbPoint.TimeEntryLinks, _azureIndexConnector);
                checkPoint.Customers = await CheckInExtensions.GetCustomers(dbPoint.TimeEntryLinks, _dbContextFactory, _systemController);

                // Status checks are exact and case-sensitive. With no approval request both flags
                // are false, and ApprovalStatus and ApprovalRequestId keep their defaults.
                checkPoint.HasPendingApprovalRequest = dbPoint.CheckInApprovalRequests?.Status == "Pending";
                checkPoint.HasDeclinedApprovalRequest = dbPoint.CheckInApprovalRequests?.Status == "Declined";

                if (dbPoint.CheckInApprovalRequests != null)
                {
                    checkPoint.ApprovalStatus = dbPoint.CheckInApprovalRequests.Status;
                    checkPoint.ApprovalRequestId = dbPoint.CheckInApprovalRequests.Id;
                }
            }

            // Sorting after mapping gives callers points in date order whatever order the database
            // returned.
            OrderPoints(checkIn);

            return checkIn;
        }

        /// <summary>
        /// Returns null for a null id, the username of an existing user, the deleted peer's
        /// identifier followed by " (Deleted)", or an empty string when neither table holds the id,
        /// so null and empty mean different things.
        /// </summary>
        private async Task<string> GetEditorName(int? editorId)
        {
            if (editorId == null)
            {
                return null;
            }
            await using var db = _dbContextFactory.Create();

            var user = await db.Users.FirstOrDefaultAsync(u => u.UserID == editorId);
            if (user != null)
            {
                return user.Username;
            }

            var deletedPeer = await db.DeletedPeers.FirstOrDefaultAsync(dp => dp.PeerId == editorId);

            return deletedPeer == null ? string.Empty : deletedPeer.Identifier + " (Deleted)";
        }

        private static void OrderPoints(TimeEntry checkIn)
        {
            checkIn.TimeEntryPoints = checkIn.TimeEntryPoints.OrderBy(p => p.Date).ToList();
        }

        /// <summary>
        /// The To list is not a parameter. It comes from the check-in policy setting of the user in
        /// the current security context. A null geoLocation passes null for both map arguments.
        /// </summary>
        private void SendMessageWithCCAndMapAttachment(
            TemplateHashtable hashTable,
            string subject,
            string body,
            string from,
            string cc,
            global::System.Net.Mail.MailPriority priority,
            IPGeolocationData geoLocation)
        {
            _taskManager.Write("SendMessageWithCCAndMapAttachment: Starting method with map attachment support.");

            //  Fetch global mail CSS settings
            string globalMailCSS = _userController.GetUserGlobalMailCSSSettings(_securityContext.User.UserId);
            _taskManager.Write($"SendMessageWithCCAndMapAttachment: Fetched global mail CSS settings length: {globalMailCSS?.Length ?? 0} chars");

            //  Fetch Global footer settings of the user
            var (globalFooter, globalUnsubscribeUrl) = _userController.GetUserGlobalMailFooterSettings(_securityContext.User.UserId);

            //  Pass footer to the template
            hashTable["GlobalFooter"] = globalFooter;
            //  Evaluate subject
            string finalSubject = _packageController.EvaluateTemplate(subject, hashTable);
            _taskManager.Write("SendMessageWithCCAndMapAttachment: Evaluated subject: " + finalSubject);

            //  Evaluate body
            string finalBody = _packageController.EvaluateTemplate(body, hashTable);
            _taskManager.Write($"SendMessageWithCCAndMapAttachment: Evaluated body length: {finalBody?.Length ?? 0} chars");

            //  Get check-in policy recipients
            UserSettings settings = _userController.GetUserSettings(_securityContext.User.UserId, UserSettings.CHECK_IN_POLICY);
            _taskManager.Write("SendMessageWithCCAndMapAttachment: Fetched check-in policy settings");

            string toString = settings[UserSettings.CHECK_IN_POLICY_NOTIFICATION_RECIPIENTS];
            _taskManager.Write("SendMessageWithCCAndMapAttachment: Retrieved recipients: " + toString);

            //  Send mail via IMailHelper with embedded map attachments
            _taskManager.Write($"SendMessageWithCCAndMapAttachment: Sending email with map attachment via IMailHelper. From={from}, Recipients={toString}, CC={cc}, Subject={finalSubject}");
            _mailHelper.SendMessageWithMapImageAttachment(
                from,
                toString,
                cc,
                finalSubject,
                finalBody,
                globalMailCSS,
                priority,
                true,
                geoLocation?.MapImageAttachment,
                geoLocation?.MapImage,
                globalFooter,
                globalUnsubscribeUrl);

            _taskManager.Write("SendMessageWithCCAndMapAttachment: Email with map attachment sent.");
            _taskManager.Write("SendMessageWithCCAndMapAttachment: Completed method.");
        }

        /// <summary>
        /// Uses the organization account's DisplayName, and when that is null or empty falls back
        /// to a ConnectWise member name looked up by the user principal name. Email is always the
        /// UPN.
        /// </summary>
        private UserInfo GetAccountInfo(int accountId)
        {
            var organizationUser = _organizationController.GetAccountById(accountId);

            var userName = string.IsNullOrEmpty(organizationUser.DisplayName)
                ? _connectWiseController.GetConnectwiseMemberUsernameByEmail(organizationUser.UserPrincipalName)
                : organizationUser.DisplayName;

            var accountInfo = new UserInfo
            {
                Id = accountId,
                UserName = userName,
                Email = organizationUser.UserPrincipalName
            };

            return accountInfo;
        }

        /// <summary>
        /// Adds up time between check-ins and check-outs, ignoring lunch points. Example: CheckIn
        /// 09:00, Lunch 12:00, CheckIn 13:00, CheckOut 17:00 gives 09:00–13:00 plus 13:00–17:00 =
        /// 8h, since the second check-in closes the open span at its own time and starts a new one.
        /// </summary>
        private static TimeSpan GetTimeEntryDuration(TimeEntriesEntity timeEntriesEntity)
        {
            List<TimeEntryPointsEntity> points = timeEntriesEntity.TimeEntryPoints
                .Where(p => p.Type != (int)TimeEntryPointType.Lunch)
                .OrderBy(p => p.Date)
                .ToList();

            TimeSpan workTime = TimeSpan.Zero;
            DateTimeOffset? startDate = null;

            foreach (TimeEntryPointsEntity point in points)
            {
                if (point.Type == (int)TimeEntryPointType.CheckIn)
                {
                    if (startDate.HasValue)
                    {
                        workTime += point.Date - startDate.Value;
                    }
                    startDate = point.Date;
                }
                else if (point.Type == (int)TimeEntryPointType.CheckOut && startDate.HasValue)
                {
                    workTime += point.Date - startDate.Value;
                    startDate = null;
                }
            }

            // A span still open after the last point runs to the entry's EndDate, or to the
            // current time when EndDate is null.
            if (startDate.HasValue)
            {
                workTime += (timeEntriesEntity.EndDate ?? DateTimeOffset.Now) - startDate.Value;
            }

            return workTime;
        }

        /// <summary>
        /// Takes the second value of the pair from GetDurationUntilLastPoint and drops the first.
        /// </summary>
        private static TimeSpan GetLunchDuration(TimeEntriesEntity timeEntriesEntity)
        {
            var (_, lunchTimeInSeconds) = CheckInExtensions.GetDurationUntilLastPoint(timeEntriesEntity);
            return lunchTimeInSeconds;
        }

        private static bool IsPreviousPointLunch(TimeEntriesEntity timeEntriesEntity, TimeEntryPointsEntity currentPoint)
        {
            // Finds the latest point strictly earlier than currentPoint. A point with the same
            // date is not counted, and with no earlier point the method returns false.
            TimeEntryPointsEntity prevPoint = timeEntriesEntity
                .TimeEntryPoints
                .ToList()
                .Where(p => p.Date < currentPoint.Date)
                .OrderByDescending(p => p.Date)
                .FirstOrDefault();

            return prevPoint != null && prevPoint.Type == (int)TimeEntryPointType.Lunch;
        }

        /// <summary>
        /// Measures from checkPointDate to the next later point, or to the entry's EndDate when
        /// none follows, or to now when EndDate is also null. Example: a point at 09:00 followed by
        /// one at 12:30 gives 3h30m. A null entry gives zero.
        /// </summary>
        private static TimeSpan GetHours(TimeEntriesEntity timeEntry, DateTimeOffset checkPointDate)
        {
            if (timeEntry == null)
            {
                return TimeSpan.Zero;
            }

            TimeEntryPointsEntity nextPoint = timeEntry.TimeEntryPoints
                .OrderBy(x => x.Date)
                .FirstOrDefault(p => p.Date > checkPointDate);

            DateTimeOffset? nextDate = nextPoint == null
                ? timeEntry.EndDate
                : nextPoint.Date;

            return (nextDate ?? DateTimeOffset.Now) - checkPointDate;
        }

        private static string GetHoursFormatted(TimeEntriesEntity timeEntry, DateTimeOffset checkPointDate)
        {
            TimeSpan hours = GetHours(timeEntry, checkPointDate);

            // Hours use TotalHours cut to an int, so days are not wrapped: 1 day 2h 5m 9s prints
            // as "26:05:09".
            return $"{(int)hours.TotalHours:00}:{hours.Minutes:00}:{hours.Seconds:00}";
        }

        /// <summary>
        /// Looks at points in all of the account's time entries, not one entry, and takes the
        /// latest point strictly before beforeDate. With no such point it returns (null, "N/A").
        /// </summary>
        private async Task<(DateTimeOffset? lastActionDate, string lastAction)> GetLastActionDetailsAsync(int accountId, DateTimeOffset beforeDate)
        {
            await using var db = _dbContextFactory.Create();

            //  Get the most recent time entry point for this account with date strictly before the provided date
            TimeEntryPointsEntity prevPoint = await db.TimeEntryPoints
                .Include(p => p.TimeEntry)
                .Include(p => p.TimeEntryLinks)
                .Where(p => p.TimeEntry.AccountId == accountId && p.Date < beforeDate)
                .OrderByDescending(p => p.Date)
                .FirstOrDefaultAsync();

            if (prevPoint == null)
            {
                _taskManager.Write($"No previous action point found for user {accountId} before {beforeDate}.");
                return (null, "N/A");
            }

            _taskManager.Write($"Found previous action point: Id={prevPoint.Id}, Type={prevPoint.Type}, Date={prevPoint.Date}");

            string lastActionString;
            var date = prevPoint.Date;

            // Lunch uses the enum name "Lunch", while other known types get fixed phrases; any
            // other value maps to "N/A".
            switch ((TimeEntryPointType)prevPoint.Type)
            {
                case TimeEntryPointType.Lunch:
                    lastActionString = TimeEntryPointType.Lunch.ToString();
                    break;
                case TimeEntryPointType.CheckOut:
                    lastActionString = "User has checked out";
                    break;
                case TimeEntryPointType.CheckIn:
                    lastActionString = "Check in";
                    break;
                default:
                    lastActionString = "N/A";
                    break;
            }

            return (date, lastActionString);
        }
    }
}
