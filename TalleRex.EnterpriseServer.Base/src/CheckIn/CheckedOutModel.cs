using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// Check-out facts shown in the check-out letter.
    /// </summary>
    public class CheckedOutModel
    {
        public DateTimeOffset Time { get; set; }
        public string SinceTime { get; set; }
        public string ByUser { get; set; }
    }
}
