using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// One change of a check-in, with the values before and after it (CheckInService check-in history and its
    /// Excel report).
    /// </summary>
    public class CheckInTrackingHistory
    {
        public string CheckInUser { get; set; }
        public CheckInType? Type { get; set; }
        public DateTimeOffset? CheckInDate { get; set; }
        public TimeSpan? DurationBefore { get; set; }
        public TimeSpan? DurationAfter { get; set; }
        public List<string> CustomersBefore { get; set; }
        public List<string> CustomersAfter { get; set; }
        public List<int> TicketsBefore { get; set; }
        public List<int> TicketsAfter { get; set; }
        public TimeEntrySite? SiteBefore { get; set; }
        public TimeEntrySite? SiteAfter { get; set; }
        public DateTimeOffset Date { get; set; }
        public string Editor { get; set; }
    }
}
