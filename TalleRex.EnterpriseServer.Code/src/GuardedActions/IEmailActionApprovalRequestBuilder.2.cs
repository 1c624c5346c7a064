/*
 * Builds an approval request plan from an item, action, target and requested reason.
 */
using TalleRex.EnterpriseServer.Base.GuardedActions;

namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    public interface IEmailActionApprovalRequestBuilder
    {
        ApprovalRequestPlan Build(int itemId, string action, string target, string requestedReason);
    }
}
