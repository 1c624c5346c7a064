using System;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers
{
    /// <summary>
    /// Compares dates that ConnectWise gives and takes as text ("yyyy-MM-ddTHH:mm:ssZ", see ToCwDate) by the
    /// moment they name; text that is no date is neither greater nor less.
    /// </summary>
    public static class CwDateStringExtensions
    {
        public static bool IsGreaterOrEqual(this string date, string other) => Compare(date, other) is >= 0;

        public static bool IsLessOrEqual(this string date, string other) => Compare(date, other) is <= 0;

        private static int? Compare(string date, string other)
        {
            const DateTimeStyles styles = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;
            if (DateTimeOffset.TryParse(date, CultureInfo.InvariantCulture, styles, out var left)
                && DateTimeOffset.TryParse(other, CultureInfo.InvariantCulture, styles, out var right))
            {
                return left.CompareTo(right);
            }
            return null;
        }
    }
}
