using System;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Base.Common.Extensions
{
    /// <summary>
    /// Period arithmetic on DateTimeOffset.
    /// </summary>
    public static class DateTimeOffsetExtensions
    {
        /// <summary>
        /// True when the period start..end and the period otherStart..otherEnd share some time; periods that only
        /// touch at one end do not overlap.
        /// </summary>
        public static bool Overlaps(this DateTimeOffset start, DateTimeOffset end, DateTimeOffset otherStart, DateTimeOffset otherEnd)
        {
            return start < otherEnd && otherStart < end;
        }

        /// <summary>
        /// The date in this machine's time zone, written in the current culture.
        /// </summary>
        public static string ToLocalString(this DateTimeOffset date)
        {
            return date.ToLocalTime().ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// As above; an empty string for no date (CheckInSecurity's messages name an open period's end so).
        /// </summary>
        public static string ToLocalString(this DateTimeOffset? date)
        {
            return date.HasValue ? date.Value.ToLocalString() : string.Empty;
        }
    }
}
