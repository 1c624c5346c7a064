using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// The check-in lines of one day sent for approval.
    /// </summary>
    public class DayEntryApprovalInfo
    {
        public List<CheckInEntryInfo> CheckIns { get; set; } = new List<CheckInEntryInfo>();
    }
}
