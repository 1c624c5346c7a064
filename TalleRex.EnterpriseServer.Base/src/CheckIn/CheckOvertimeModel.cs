using System;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// The overtime check of a check-out (CheckInOvertimeService): the week's total, and how much of the session is
    /// normal time and how much overtime.
    /// </summary>
    public class CheckOvertimeModel
    {
        public bool HasOvertime { get; set; }
        public TimeSpan TotalWeeklyHours { get; set; }
        public TimeSpan NormalHours { get; set; }
        public TimeSpan OvertimeHours { get; set; }
    }
}
