/*
 * Declares the approval flow for email actions: request approval for an item, action and target,
 * read or list approvals, then decide one with a comment.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.GuardedActions;

namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    public interface IEmailActionApprovalController
    {
        EmailActionApprovalRequestResult RequestApproval(int itemId, string action, string target, string summary, int? ticketId, GuardedActionCaller caller);
        EmailActionApprovalInfo GetApproval(int itemId, int approvalId);
        EmailActionApprovalInfo GetApprovalForDecision(int approvalId);
        List<EmailActionApprovalInfo> GetApprovals(int? itemId, bool includeDecided);
        EmailActionApprovalInfo Decide(int approvalId, bool approve, string comment);
        /// <summary>
        /// TryConsume matches an approval by item, action and target hash and reports a refusal
        /// through reason; TryRestore takes the same keys and returns a bool.
        /// </summary>
        bool TryConsume(int approvalId, int itemId, string action, string targetHash, out string reason);
        bool TryRestore(int approvalId, int itemId, string action, string targetHash);
    }
}
