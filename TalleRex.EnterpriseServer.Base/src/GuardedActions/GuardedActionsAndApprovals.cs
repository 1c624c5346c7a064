/*
 * Result and incident models for guarded actions. GuardedActionResult reports one action's
 * outcome, with optional execution and approval ids. SocIncidentActionRequests gathers an item's
 * ticket, its investigation and its approval requests, with the request list starting empty on
 * each instance.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.GuardedActions
{
    public class GuardedActionResult
    {
        public bool Executed { get; set; }
        public bool AlreadyDone { get; set; }
        public string Message { get; set; }
        public string Action { get; set; }
        public string Target { get; set; }
        public string Tier { get; set; }
        public int? ExecutionId { get; set; }
        public int? ApprovalId { get; set; }
        public string Details { get; set; }

        /// <summary>
        /// Sets only Executed, Message and Details, so AlreadyDone stays false and the other fields
        /// stay null; for example, Done("ok") gives Executed true, Message "ok" and Details null.
        /// </summary>
        public static GuardedActionResult Done(string message, string details = null)
        {
            return new GuardedActionResult { Executed = true, Message = message, Details = details };
        }
    }

    public class SocIncidentInvestigationInfo
    {
        public int ItemId { get; set; }
        public int TicketId { get; set; }
        public string Investigation { get; set; }
        public string WrittenBy { get; set; }
        public DateTime UpdatedDateUtc { get; set; }
    }

    public class SocIncidentActionRequests
    {
        public int ItemId { get; set; }
        public int TicketId { get; set; }
        public string TicketUrl { get; set; }
        public SocIncidentInvestigationInfo Investigation { get; set; }
        public string InvestigationNotice { get; set; }
        public string ApprovalPageUrl { get; set; }
        public List<EmailActionApprovalInfo> Requests { get; set; } = new List<EmailActionApprovalInfo>();
    }
}
