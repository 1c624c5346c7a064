using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// One approval request as the history list shows it: who asked (Username, Email, EmployeeName), the hours asked for,
    /// when and by whom it was decided, and its tickets joined into one text ("12, 40").
    /// </summary>
    public class CheckInApprovalHistoryItem
    {
        public int Id { get; set; }
        public int RequestId { get; set; }
        public string Username { get; set; }
        public string EmployeeName { get; set; }
        public string Email { get; set; }
        public DateTimeOffset DateTimeEntry { get; set; }
        public double? HoursFrom { get; set; }
        public double? HoursTo { get; set; }
        public string Hours { get; set; }
        public DateTime Date { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedAt { get; set; }
        public string Site { get; set; }
        public string CheckInReason { get; set; }
        public string Status { get; set; }
        public string Tickets { get; set; }
        public string Customer { get; set; }
        public DateTime? ApprovalDate { get; set; }
        public string ApprovedBy { get; set; }
        public CheckInApprovalRequestType RequestType { get; set; }
        public DateTime? WeekRangeStart { get; set; }
        public DateTime? WeekRangeEnd { get; set; }
    }

    /// <summary>
    /// The history row as read from the requests, before EsMapper.ToCheckInApprovalHistoryItem joins its Tickets and the
    /// caller fills the customer's name from CustomerId.
    /// </summary>
    public class CheckInApprovalHistoryItemData
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public DateTimeOffset DateTimeEntry { get; set; }
        public double? HoursFrom { get; set; }
        public double? HoursTo { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedAt { get; set; }
        public string Site { get; set; }
        public string CheckInReason { get; set; }
        public string Status { get; set; }
        public int? CustomerId { get; set; }
        public List<string> Tickets { get; set; }
        public DateTime? ApprovalDate { get; set; }
        public string ApprovedBy { get; set; }
        public CheckInApprovalRequestType RequestType { get; set; }
        public DateTime? WeekRangeStart { get; set; }
        public DateTime? WeekRangeEnd { get; set; }
    }
}
