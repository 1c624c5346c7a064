using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// One employee's weekly overtime as listed for approval.
    /// </summary>
    public class WeeklyOvertimeEntry
    {
        public string FullName { get; set; }
        public string Email { get; set; }
        public string WeekRange { get; set; }
        public string TotalHours { get; set; }
        public string OvertimeHours { get; set; }
        public string LinkToApproveTime { get; set; }
        public List<CheckInEntryInfo> CheckIns { get; set; }
    }
}
