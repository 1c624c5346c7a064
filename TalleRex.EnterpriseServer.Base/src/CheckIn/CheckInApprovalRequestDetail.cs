using System;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// A head (daily or weekly) approval request with the employee it concerns and its child requests
    /// (CheckInApprovalService.GetApprovalRequestDetailAsync).
    /// </summary>
    public class CheckInApprovalRequestDetail
    {
        public string EmployeeName { get; set; }
        public string EmployeePosition { get; set; }
        public string EmployeeProfileImageUrl { get; set; }
        public string EmployeePhone { get; set; }
        public DateTime Date { get; set; }
        public CheckInApprovalRequestDetailChild[] Child { get; set; }
        public string ApprovedBy { get; set; }
        public DateTime? ApprovedDate { get; set; }
        public string DeclinedReason { get; set; }

        // The members CheckInApprovalService.ApprovalRequestDetail's fuller GetApprovalRequestDetailAsync sets.
        public int Id { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public CheckInApprovalRequestType RequestType { get; set; }
        public string Status { get; set; }
        public DateTime UpdatedAt { get; set; }
        public double? HoursFrom { get; set; }
        public double? HoursTo { get; set; }
        public DateTime? WeekRangeStart { get; set; }
        public DateTime? WeekRangeEnd { get; set; }
        public global::System.Collections.Generic.List<CheckInApprovalDaySummary> DaySummaries { get; set; }
        public double FinalWeeklyTotal { get; set; }
        public double OvertimeTotal { get; set; }
        public global::System.Collections.Generic.List<CheckInApprovalRequestEntryPoint> EntryPoints { get; set; }
    }
}
