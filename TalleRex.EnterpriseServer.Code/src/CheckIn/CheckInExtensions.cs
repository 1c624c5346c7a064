/*
 * Helpers for check-in data: they remove declined approval points from time entry queries and
 * loaded entries, build text descriptions of points and links, turn ticket and customer links into
 * display objects using a search index and the user table, compare link sets, check lunch capacity
 * per scheduling group, find portal entries by account or email, and format a utilization
 * percentage. The description methods chain: the point-collection overload calls the single-point
 * overload, which calls the link-collection overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.SchedulingGroups;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.System;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public static partial class CheckInExtensions
    {
        /// <summary>
        /// Filters the TimeEntries query to exclude declined time entry points.
        /// </summary>
        public static IQueryable<TimeEntriesEntity> FilterDeclinedTimeEntryPointsQuery(this IQueryable<TimeEntriesEntity> query)
        {
            // Each entry is projected into a new entity that keeps only points with no approval
            // request or with a status other than "Declined". Entries left with no points are
            // dropped. Only the members listed here are copied, so any other member of the
            // projected entity keeps its default value.
            return query
                .Select(timeEntry => new TimeEntriesEntity
                {
                    Id = timeEntry.Id,
                    Account = timeEntry.Account,
                    AccountId = timeEntry.AccountId,
                    Type = timeEntry.Type,
                    StartDate = timeEntry.StartDate,
                    EndDate = timeEntry.EndDate,
                    Editor = timeEntry.Editor,
                    EditorId = timeEntry.EditorId,
                    LastUpdated = timeEntry.LastUpdated,
                    TimeEntryPoints = timeEntry.TimeEntryPoints
                        .Where(point => point.CheckInApprovalRequests == null || point.CheckInApprovalRequests.Status != "Declined")
                        .ToList()
                })
                .Where(timeEntry => timeEntry.TimeEntryPoints.Any());
        }
        
        /// <summary>
        /// What does the situation look like in this time entry?
        /// </summary>
        /// <param name="points">Points data</param>
        /// <returns>Description.</returns>
        public static string GetString(this ICollection<TimeEntryPointsEntity> points)
        {
            // An empty collection yields an empty string.
            return string.Join(", ", points.Select(p => p.GetString()).ToArray());
        }

        /// <summary>
        /// Get the point description
        /// </summary>
        /// <param name="point">Point data</param>
        /// <returns>Point description.</returns>
        public static string GetString(this TimeEntryPointsEntity point)
        {
            // The date is shown through ToLocalString, followed by the description of every link
            // on the point.
            return $"Point Id = {point.Id}, Date = {point.Date.ToLocalString()}, {point.TimeEntryLinks.GetString()})";
        }

        /// <summary>
        /// Get a description of the time entry link.
        /// </summary>
        public static string GetString(this ICollection<TimeEntryLinksEntity> timeEntryLinks)
        {
            // The numeric Type is cast to TimeEntryLinkType so the enum name prints; a number with
            // no matching enum member prints as the number itself.
            return string.Join(", ", timeEntryLinks.Select(t =>$"Link = {(TimeEntryLinkType)t.Type} - {t.Value}").ToArray());
        }

        /// <summary>
        /// Get ticket descriptions
        /// </summary>
        /// <param name="timeEntryLinks">links</param>
        /// <param name="azureIndex">Ticket index connector.</param>
        /// <returns>List of tickets.</returns>
        public static async Task<List<CheckInTicket>> GetTickets(this ICollection<TimeEntryLinksEntity> timeEntryLinks, IAzureIndexConnector azureIndex)
        {
            var result = new List<CheckInTicket>();
            foreach (var link in timeEntryLinks)
            {
                // Only links of Type 0 become tickets; every other link is skipped.
                if (link.Type == 0)
                {
                    // A null link Value gives the ticket Id "0".
                    var ticket = new CheckInTicket
                    {
                        Id = link.Value?.ToString() ?? "0"
                    };

                    // Lookups run one at a time, one index call per ticket link, and cannot be
                    // cancelled.
                    var indexTicket = await azureIndex.GetTicket<CheckInTicket>(ticket.Id, CancellationToken.None);

                    // If the index has no match, the ticket is still added, carrying only its Id.
                    if (indexTicket != null)
                    {
                        ticket.Summary = indexTicket.Summary;
                    }

                    result.Add(ticket);
                }
            }
            return result;
        }

        /// <summary>
        /// Get a list of customers.
        /// </summary>
        public static async Task<List<CheckInCustomer>> GetCustomers(this ICollection<TimeEntryLinksEntity> timeEntryLinks, IDbContextFactory dbContext, ISystemController systemController)
        {
            var result = new List<CheckInCustomer>();
            // The context is created once for all links and disposed asynchronously when the
            // method returns.
            await using var db = dbContext.Create();
            {
                foreach (TimeEntryLinksEntity entryLink in timeEntryLinks)
                {
                    // Only links of Type 1 are treated as customers.
                    if (entryLink.Type == 1)
                    {
                        //Its a customer
                        var c = new CheckInCustomer { Id = entryLink.Value.GetValueOrDefault() };
                        // This issues one database query per customer link.
                        var user = await db.Users.FirstOrDefaultAsync(u => u.UserID == entryLink.Value);
                        if (user != null)
                        {
                            // The company name is stored encrypted and is decrypted through the
                            // system controller.
                            c.CompanyName = CryptoUtils.Decrypt(user.CompanyName, systemController);
                            c.UserName = user.Username;
                            c.Id = user.UserID;
                        }
                        // A customer is added even when no user matches; it then holds only the
                        // link Value as its Id, or 0 if the Value is null.
                        result.Add(c);
                    }
                }
                return result;
            }
        }
        
        /// <summary>
        /// Returns false if either collection is null or the counts differ. Otherwise every link in
        /// col1 must have some col2 link with the same Type and Value. Matching checks membership
        /// rather than counting, so col1 {A, A} against col2 {A, B} returns true.
        /// </summary>
        public static bool LinksEqual(this ICollection<TimeEntryLinksEntity> col1,ICollection<TimeEntryLinksEntity> col2)
        {
            if (col1 == null || col2 == null || col1.Count != col2.Count)
                return false;

            foreach (var link1 in col1)
            {
                var link2 = col2.FirstOrDefault(l2 =>
                    l2.Type == link1.Type &&
                    l2.Value == link1.Value);

                if (!col2.Any(l2 =>
                        l2.Type == link1.Type &&
                        l2.Value == link1.Value))
                {
                    return false; // No match found
                }
            }
            return true;

        }

        /// <summary>
        /// Check to see if this lunch reserve overlaps for any scheduling group.
        /// </summary>
        /// <param name="occupiedReserves">Reserves data.</param>
        /// <param name="lunchStart">This lunch start point</param>
        /// <param name="lunchEnd">This lunch end point</param>
        /// <returns>True, false.</returns>
        public static bool LunchCanBeReserved(
            this Dictionary<SchedulingGroupExt, List<LunchReserve>> occupiedReserves,
            DateTimeOffset lunchStart,
            DateTimeOffset lunchEnd)
        {
            // A group blocks the reservation when its positive MaxNumberOfLunchesAtOneTime has
            // been reached by reserves overlapping the window. For example, with a max of 2 and
            // two overlapping reserves, the result is false. A max of 0 or less never blocks. The
            // first blocking group ends the loop.
            foreach (var kvp in occupiedReserves)
            {
                var overlappedLunches = kvp.Value
                    .Where(l => l.StartDate.Overlaps(l.EndDate, lunchStart, lunchEnd))
                    .ToList();

                if (kvp.Key.MaxNumberOfLunchesAtOneTime > 0 &&
                    overlappedLunches.Count >= kvp.Key.MaxNumberOfLunchesAtOneTime)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Get the overlapped lunches.
        /// </summary>
        /// <param name="occupiedLunches">Points data.</param>
        /// <param name="lunchStart">Lunch start date time</param>
        /// <returns>list or null.</returns>
        public static List<TimeEntryPoint> OverlappedLunches(
            this Dictionary<SchedulingGroupExt, List<TimeEntryPoint>> occupiedLunches,
            DateTimeOffset lunchStart)
        {
            foreach (var kvp in occupiedLunches)
            {
                // A group with no lunch duration uses 60 minutes. Each existing lunch point is
                // assumed to last the group's duration from its Date. For example, a 30-minute
                // group and lunchStart 12:00 give the window 12:00–12:30, so a point at 11:45
                // covers 11:45–12:15.
                var lunchDuration = kvp.Key.LunchDurationInMinutes ?? 60;
                var lunchEnd = lunchStart.AddMinutes(lunchDuration);
                var overlappedLunches = kvp.Value
                    .Where(l => l.Date.Overlaps(l.Date.AddMinutes(lunchDuration), lunchStart, lunchEnd))
                    .ToList();

                if (kvp.Key.MaxNumberOfLunchesAtOneTime > 0 &&
                    overlappedLunches.Count >= kvp.Key.MaxNumberOfLunchesAtOneTime)
                {
                    // Returns the overlapping points of the first group whose positive limit is
                    // reached. A null result means no group is full.
                    return overlappedLunches;
                }
            }
            return null;
        }

        /// <summary>
        /// Given a time entry, filter out the declined points if they exist.
        /// </summary>
        public static TimeEntry FilterDeclinedPoints(TimeEntry entry)
        {
            // The entry is changed in place and returned; a null point list is left null.
            if (entry.TimeEntryPoints != null)
            {
                entry.TimeEntryPoints = entry.TimeEntryPoints.Where(p => p.HasDeclinedApprovalRequest == false).ToList();
            }

            return entry;
        }

        /// <summary>
        /// The account id is tried first, then the email. The email is lowercased with
        /// ToLowerInvariant before lookup, so the email dictionary is only hit if its keys are
        /// lowercase. Returns null when neither lookup matches.
        /// </summary>
        internal static List <TimeEntry> GetPortalTimeEntries(Dictionary<string, List<TimeEntry>> portalTimeEntriesByEmail, IReadOnlyDictionary<int, List<TimeEntry>> portalTimeEntriesByAccountId, int? accountId, string email)
        {
            //Try these cheap / fast matches first
            if (accountId != null && portalTimeEntriesByAccountId != null && portalTimeEntriesByAccountId.TryGetValue(accountId.Value, out var timeEntriesA))
                return timeEntriesA;

            if (!string.IsNullOrWhiteSpace(email) && portalTimeEntriesByEmail != null && portalTimeEntriesByEmail.TryGetValue(email.ToLowerInvariant(), out var timeEntriesB))
                return timeEntriesB;

            return null;
        }
     

        /// <summary>
        /// Utilization rate by portal / CWM
        /// </summary>
        public static string GetURValue(TimeSpan totalPortal, TimeSpan totalCw)
        {
            // Gives the CW total as a percentage of the portal total, rounded to a whole number
            // with Math.Round's default midpoint-to-even rule. For example, portal 8h and CW 6h
            // give "75%". The result can exceed 100%. If either total is zero or negative, the
            // result is "0%".
            if (totalPortal > TimeSpan.Zero && totalCw > TimeSpan.Zero)
            {
                return $"{Math.Round((totalCw.TotalMinutes / totalPortal.TotalMinutes) * 100, 0)}%";
            }
            return "0%";
        }
    }
}
