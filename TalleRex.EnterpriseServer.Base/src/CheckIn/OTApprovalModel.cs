using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// The week's hours and the overtime above the threshold, for the authorizers' summary letter.
    /// </summary>
    public class OTApprovalModel
    {
        public string WeekRange { get; set; }
        public double TotalHours { get; set; }
        public double? OTHoursOverThreshold { get; set; }
    }
}
