/*
 * Data for approval requests on email actions. The stored request carries its status, requester,
 * optional ticket, creation and expiry times, decision and consumption details. Nullable fields
 * such as DecidedByUserId, DecidedDateUtc and ConsumedAtUtc stay null until set. The request
 * result carries the approval id, status, expiry and a reuse flag.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.GuardedActions
{
    public class EmailActionApprovalInfo
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public string Action { get; set; }
        public string Target { get; set; }
        public string Summary { get; set; }
        public string RequestedReason { get; set; }
        public EmailActionApprovalStatus Status { get; set; }
        public string RequestedBy { get; set; }
        public int? RequestedByUserId { get; set; }
        public int? TicketId { get; set; }
        public DateTime CreatedDateUtc { get; set; }
        public DateTime ExpiresAtUtc { get; set; }
        public int? DecidedByUserId { get; set; }
        public DateTime? DecidedDateUtc { get; set; }
        public string DecisionComment { get; set; }
        public DateTime? ConsumedAtUtc { get; set; }
    }

    public class EmailActionApprovalRequestResult
    {
        public int ApprovalId { get; set; }
        public EmailActionApprovalStatus Status { get; set; }
        public bool ExistingRequestReused { get; set; }
        public DateTime ExpiresAtUtc { get; set; }
    }
}
