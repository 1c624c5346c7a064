using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// One date of an employee's daily approval entry.
    /// </summary>
    public class DailyDateEntry
    {
        public string DateForApproval { get; set; }
        public string OriginalTotalHours { get; set; }
        public string NewTotalHours { get; set; }
        public string LinkToApproveTime { get; set; }
        public int HeadRequestId { get; set; }
        public List<CheckInEntryInfo> CheckIns { get; set; }
    }
}
