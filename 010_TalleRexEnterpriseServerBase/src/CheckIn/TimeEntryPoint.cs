using System;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// One check-in, check-out or meal break point of a time entry as the callers see it. Written from its callers.
    /// </summary>
    public class TimeEntryPoint
    {
        public DateTimeOffset Date { get; set; }
        public bool HasDeclinedApprovalRequest { get; set; }
        // The point's links, split by kind (EsMapper.ToTimeEntryPoint).
        public List<CheckInTicket> Tickets { get; set; }
        public List<CheckInCustomer> Customers { get; set; }
    }
}
