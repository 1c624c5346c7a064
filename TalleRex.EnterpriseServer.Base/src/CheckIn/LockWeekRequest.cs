using System;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// A user's request to lock their own week (CheckInService.LockMyWeekAsync).
    /// </summary>
    public class LockWeekRequest
    {
        // Any day of the week to lock.
        public DateTime WeekDate { get; set; }
        // The user confirmed locking a week below the expected utilization.
        public bool AcknowledgeLowUtilization { get; set; }
    }
}
