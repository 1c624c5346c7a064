using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.Mapper;
using ProvidersExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    /// <summary>
    /// The check-in parts call EsMapper's check-in maps, CheckInExtensions' helpers and TalleRex.Base's
    /// day bounds as extension methods of the values; these hand on to them. Also the hour counts of an
    /// entry and of a ticketing time entry, and the task-log dump.
    /// </summary>
    internal static class CheckInMappingExtensions
    {
        public static TimeEntry ToTimeEntry(this TimeEntriesEntity source) => EsMapper.ToTimeEntry(source);

        public static TimeEntriesEntity ToTimeEntriesEntity(this TimeEntry source) => EsMapper.ToTimeEntriesEntity(source);

        public static TimeEntryPointsEntity ToTimeEntryPointsEntity(this TimeEntryPoint source) => EsMapper.ToTimeEntryPointsEntity(source);

        public static TimeEntryPoint ToTimeEntryPoint(this TimeEntryPointsEntity source) => EsMapper.ToTimeEntryPoint(source);

        public static TimeEntry FilterDeclinedPoints(this TimeEntry entry) => CheckInExtensions.FilterDeclinedPoints(entry);

        public static List<TimeEntry> GetPortalTimeEntries(this Dictionary<string, List<TimeEntry>> portalTimeEntriesByEmail, IReadOnlyDictionary<int, List<TimeEntry>> portalTimeEntriesByAccountId, int? accountId, string email) =>
            CheckInExtensions.GetPortalTimeEntries(portalTimeEntriesByEmail, portalTimeEntriesByAccountId, accountId, email);

        /// <summary>
        /// A lunch reserve is a schedule entry of the ticketing system: its id, name and dates.
        /// </summary>
        public static LunchReserve ToLunchReserve(this CwScheduleEntry source) => source == null
            ? null
            : new LunchReserve { Id = source.Id, Name = source.Name, StartDate = source.DateStart, EndDate = source.DateEnd };

        /// <summary>
        /// The time a ticketing time entry counts: its span less the deducted hours.
        /// </summary>
        public static TimeSpan GetHours(this ConnectWiseApiTicketTimeEntry entry) => entry.ActionTime;

        /// <summary>
        /// The time worked in the entry: from each Check In to the next Check In or Check Out, meal
        /// breaks left out; a span still open runs to EndDate, or to now while the entry is open.
        /// </summary>
        public static TimeSpan GetHoursWithoutLunch(this TimeEntry entry) => entry.GetHoursWithoutLunch(DateTimeOffset.MinValue, DateTimeOffset.MaxValue);

        /// <summary>
        /// The same, counting only the part of each span between <paramref name="from" /> and
        /// <paramref name="to" />.
        /// </summary>
        public static TimeSpan GetHoursWithoutLunch(this TimeEntry entry, DateTimeOffset from, DateTimeOffset to)
        {
            TimeSpan total = TimeSpan.Zero;
            DateTimeOffset? spanStart = null;

            void Close(DateTimeOffset end)
            {
                DateTimeOffset start = spanStart.Value < from ? from : spanStart.Value;
                DateTimeOffset stop = end > to ? to : end;
                if (stop > start)
                    total += stop - start;
                spanStart = null;
            }

            foreach (TimeEntryPoint point in (entry.TimeEntryPoints ?? new List<TimeEntryPoint>()).Where(p => p.Type != TimeEntryPointType.Lunch).OrderBy(p => p.Date))
            {
                if (spanStart.HasValue)
                    Close(point.Date);
                if (point.Type == TimeEntryPointType.CheckIn)
                    spanStart = point.Date;
            }

            if (spanStart.HasValue)
                Close(entry.EndDate ?? DateTimeOffset.Now);

            return total;
        }

        extension(TimeEntry entry)
        {
            /// <summary>
            /// The time worked in the entry (the weekly total report sums it).
            /// </summary>
            public TimeSpan CheckInSpan => entry.GetHoursWithoutLunch();
        }

        public static ProvidersExchangeAccount ToExchangeAccount(this ExchangeAccountsDecryptedEntity source) => EsMapper.ToExchangeAccount(source);

        public static int CalculateSlaComplianceScore(this List<TicketIndex> tickets) => ConnectWise.Helpers.CalculationHelper.CalculateSlaComplianceScore(tickets);

        public static TimeSpan Sum<T>(this IEnumerable<T> source, Func<T, TimeSpan> selector) =>
            source.Aggregate(TimeSpan.Zero, (sum, item) => sum + selector(item));
    }

    internal static class CheckInDateExtensions
    {
        public static DateTime GetDayStart(this DateTime date) => TalleRex.Base.Extensions.DateTimeExtensions.GetDayStart(date);

        public static DateTime GetDayEnd(this DateTime date) => TalleRex.Base.Extensions.DateTimeExtensions.GetDayEnd(date);
    }

    public static partial class CheckInExtensions
    {
        /// <summary>
        /// The entry's work time and meal-break time up to its last point: each Check In counts to the
        /// next point, each meal break to the point after it; nothing counts past the last point.
        /// </summary>
        public static (TimeSpan WorkTime, TimeSpan LunchTime) GetDurationUntilLastPoint(TimeEntriesEntity timeEntry)
        {
            TimeSpan work = TimeSpan.Zero;
            TimeSpan lunch = TimeSpan.Zero;
            TimeEntryPointsEntity previous = null;

            foreach (TimeEntryPointsEntity point in timeEntry.TimeEntryPoints.OrderBy(p => p.Date))
            {
                if (previous?.Type == (int)TimeEntryPointType.CheckIn)
                    work += point.Date - previous.Date;
                else if (previous?.Type == (int)TimeEntryPointType.Lunch)
                    lunch += point.Date - previous.Date;
                previous = point;
            }

            return (work, lunch);
        }
    }
}
