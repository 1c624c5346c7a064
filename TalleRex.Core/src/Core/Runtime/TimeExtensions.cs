using System;

namespace TalleRex.Extensions
{
    /// <summary>
    /// Durations written as numbers, as in 20.Minutes().
    /// </summary>
    public static class TimeExtensions
    {
        public static TimeSpan Seconds(this int seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }

        public static TimeSpan Minutes(this int minutes)
        {
            return TimeSpan.FromMinutes(minutes);
        }
    }
}
