using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// An employee's daily time changes awaiting one authorizer, with one DailyDateEntry per date.
    /// </summary>
    public class DailyApprovalUserEntry
    {
        public string FullName { get; set; }
        public string Email { get; set; }
        public int AccountId { get; set; }
        public List<DailyDateEntry> Dates { get; set; }
        public string DateForApproval { get; set; }
        public string OriginalTotalHours { get; set; }
        public string NewTotalHours { get; set; }
        public string LinkToApproveTime { get; set; }
        public List<int> HeadRequestIds { get; set; }
        public List<CheckInEntryInfo> CheckIns { get; set; }
    }
}
