using System;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// A head (daily or weekly) approval request with the employee it concerns and its child requests
    /// (CheckInApprovalService.GetApprovalRequestDetailAsync). Written from its callers.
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
    }
}
