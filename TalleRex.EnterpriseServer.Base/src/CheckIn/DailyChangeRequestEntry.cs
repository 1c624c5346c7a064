using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// An approved daily change request as listed to the authorizer.
    /// </summary>
    public class DailyChangeRequestEntry
    {
        public string Username { get; set; }
        public string Email { get; set; }
        public string DateForApproval { get; set; }
        public string OriginalTotalHours { get; set; }
        public string NewTotalHours { get; set; }
        public List<CheckInEntryInfo> CheckIns { get; set; }
    }
}
