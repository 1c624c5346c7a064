using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// One check-in line of an approval letter.
    /// </summary>
    public class CheckInEntryInfo
    {
        public string TimeForApproval { get; set; }
        public string Customer { get; set; }
        public string Site { get; set; }
        public string Tickets { get; set; }
        public string Reason { get; set; }
        public string Comment { get; set; }
    }
}
