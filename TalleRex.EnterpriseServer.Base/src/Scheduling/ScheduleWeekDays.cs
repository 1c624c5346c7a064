/*
 * Weekday bit flags that combine, for example Monday | Friday = 17; None (0) means no day.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Scheduling
{
    [Flags]
    public enum ScheduleWeekDays
    {
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64,
        None = 0
    }
}
