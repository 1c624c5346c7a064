using System;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// One check-in, check-out or meal break point of a time entry as the callers see it.
    /// </summary>
    public class TimeEntryPoint
    {
        public DateTimeOffset Date { get; set; }
        public bool HasDeclinedApprovalRequest { get; set; }
        // The point's links, split by kind (EsMapper.ToTimeEntryPoint).
        public List<CheckInTicket> Tickets { get; set; }
        public List<CheckInCustomer> Customers { get; set; }
        // The TimeEntryPoints row (CheckInService, LunchService, CheckInSecurity); EditorName and the
        // approval fields are filled from the point's editor and approval request when it is read.
        public int Id { get; set; }
        public int TimeEntryId { get; set; }
        public TimeEntryPointType Type { get; set; }
        public TimeEntrySite Site { get; set; }
        public string IpAddress { get; set; }
        public string Comment { get; set; }
        public int? EditorId { get; set; }
        public string EditorName { get; set; }
        public bool HasPendingApprovalRequest { get; set; }
        public string ApprovalStatus { get; set; }
        public int? ApprovalRequestId { get; set; }
    }
}
