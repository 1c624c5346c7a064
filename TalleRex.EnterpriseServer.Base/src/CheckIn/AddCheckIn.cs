using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// A check-in request: the start, the optional lunch window, the linked customers and tickets (ids) and where
    /// it was made from.
    /// </summary>
    public class AddCheckIn
    {
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset? LunchStartDate { get; set; }
        public DateTimeOffset? LunchEndDate { get; set; }
        public List<int> Customers { get; set; }
        public List<int> Tickets { get; set; }
        public string IpAddress { get; set; }
        public TimeEntrySite Site { get; set; }
        public string Comment { get; set; }
        // Set when a manager enters the check-in for someone else (edit mode).
        public bool EditMode { get; set; }
        public int? EditorId { get; set; }
    }
}
