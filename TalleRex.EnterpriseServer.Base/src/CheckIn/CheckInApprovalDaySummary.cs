using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// One day of an approval request's week as the detail view shows it: the hours worked, whether a request of
    /// that day is still pending, the day's status and its entry points
    /// (CheckInApprovalService.GetApprovalRequestDetailAsync).
    /// </summary>
    public class CheckInApprovalDaySummary
    {
        public DateTime Date { get; set; }
        public DayOfWeek DayOfWeek { get; set; }
        public double TotalHours { get; set; }
        public bool HasPendingApproval { get; set; }
        public string Status { get; set; }
        public int EntryCount { get; set; }
        public List<CheckInApprovalRequestEntryPoint> EntryPoints { get; set; }
    }
}
