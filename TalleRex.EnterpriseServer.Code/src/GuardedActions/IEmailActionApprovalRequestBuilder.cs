using System;

namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    /// <summary>
    /// Builds an approval request: validates the target of the requested
    /// action and composes the summary that is stored with it.
    /// </summary>
    public interface IEmailActionApprovalRequestBuilder
    {
        /// <summary>
        /// Takes a target in the action's own format, validates its syntax and,
        /// for the actions that have one, looks up the message it names - so the
        /// confirmation reader sees what the action would actually do, from a
        /// tenant reading instead of from the requester's own words.
        /// </summary>
        /// <param name="itemId">Composite service id of the organization the action belongs to.</param>
        /// <param name="action">Portal action name.</param>
        /// <param name="target">What the requester typed, in the action's format.</param>
        /// <param name="requestedReason">Why the requester wants the change.</param>
        /// <returns>The canonical target and the summary to store.</returns>
        /// <exception cref="ArgumentException">The action has no target format,
        /// the target is malformed for it, or it names a quarantine message that
        /// is no longer in the quarantine of the organization.</exception>
        ApprovalRequestPlan Build(Int32 itemId, String action, String target, String requestedReason);
    }
}
