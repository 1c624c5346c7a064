using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// Check-in facts shown in the check-in and check-out letters.
    /// </summary>
    public class CheckedInModel
    {
        public DateTimeOffset Time { get; set; }
        public string Type { get; set; }
        public string Reason { get; set; }
        public string Comment { get; set; }
        public string SinceTime { get; set; }
        public DateTimeOffset LastTime { get; set; }
        public string LastReason { get; set; }
        public string Location { get; set; }
        public string ByUser { get; set; }
    }
}
