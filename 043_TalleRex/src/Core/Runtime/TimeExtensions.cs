using System;

namespace TalleRex.Extensions
{
    /// <summary>
    /// Durations written as numbers, as in 20.Minutes().
    /// </summary>
    public static class TimeExtensions
    {
        public static TimeSpan Minutes(this int minutes)
        {
            return TimeSpan.FromMinutes(minutes);
        }
    }
}
