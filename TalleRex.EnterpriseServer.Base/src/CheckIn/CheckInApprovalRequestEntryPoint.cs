using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// One time-entry point of an approval request as the detail view shows it: its type and site by name, the
    /// first linked customer and the linked ticket numbers.
    /// </summary>
    public class CheckInApprovalRequestEntryPoint
    {
        public int Id { get; set; }
        public DateTimeOffset Date { get; set; }
        public string Type { get; set; }
        public string Site { get; set; }
        public string Comment { get; set; }
        public int? CustomerId { get; set; }
        public string CustomerName { get; set; }
        public List<string> Tickets { get; set; }
    }
}
