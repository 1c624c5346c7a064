using System;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    /// <summary>
    /// The check-in parts call EsMapper's check-in maps and TalleRex.Base's day bounds as extension
    /// methods of the mapped values; these hand on to them.
    /// </summary>
    internal static class CheckInMappingExtensions
    {
        public static TimeEntry ToTimeEntry(this TimeEntriesEntity source) => EsMapper.ToTimeEntry(source);

        public static TimeEntriesEntity ToTimeEntriesEntity(this TimeEntry source) => EsMapper.ToTimeEntriesEntity(source);

        public static TimeEntryPointsEntity ToTimeEntryPointsEntity(this TimeEntryPoint source) => EsMapper.ToTimeEntryPointsEntity(source);

        public static TimeEntryPoint ToTimeEntryPoint(this TimeEntryPointsEntity source) => EsMapper.ToTimeEntryPoint(source);

        /// <summary>
        /// A lunch reserve is a schedule entry of the ticketing system: its id, name and dates.
        /// </summary>
        public static LunchReserve ToLunchReserve(this CwScheduleEntry source) => source == null
            ? null
            : new LunchReserve { Id = source.Id, Name = source.Name, StartDate = source.DateStart, EndDate = source.DateEnd };
    }

    internal static class CheckInDateExtensions
    {
        public static DateTime GetDayStart(this DateTime date) => TalleRex.Base.Extensions.DateTimeExtensions.GetDayStart(date);

        public static DateTime GetDayEnd(this DateTime date) => TalleRex.Base.Extensions.DateTimeExtensions.GetDayEnd(date);
    }
}
