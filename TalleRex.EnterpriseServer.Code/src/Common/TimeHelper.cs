using System;

namespace TalleRex.EnterpriseServer.Code.Common
{
    /// <summary>
    /// Date conversions the data providers use: AzureDataProvider passes a billing period both as the calendar dates
    /// and as the matching UTC times.
    /// </summary>
    public static class TimeHelper
    {
        /// <summary>
        /// The UTC time of a date taken in the server's local time zone; a value already in UTC is returned as it is.
        /// </summary>
        public static DateTime ConvertToUtc(DateTime dateTime)
        {
            return dateTime.Kind == DateTimeKind.Utc ? dateTime : TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(dateTime, DateTimeKind.Local));
        }

        /// <summary>
        /// The server's local time of a stored UTC time (PtoService's letters; the tables hold DateTime.UtcNow); a value
        /// already local is returned as it is.
        /// </summary>
        public static DateTime ConvertToLocal(this DateTime dateTime)
        {
            return dateTime.Kind == DateTimeKind.Local ? dateTime : TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(dateTime, DateTimeKind.Utc), TimeZoneInfo.Local);
        }
    }
}
