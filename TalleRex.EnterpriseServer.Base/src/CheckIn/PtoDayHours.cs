using System;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// The PTO hours of one calendar day of an approved PTO request.
    /// </summary>
    public class PtoDayHours
    {
        public DateTime Date { get; set; }
        public TimeSpan Hours { get; set; }
    }
}
