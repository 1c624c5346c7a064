using TalleRex.EnterpriseServer.Base.GuardedActions;

namespace TalleRex.EnterpriseServer.Code.GuardedActions;

/// <summary>
/// Guarded-action approvals: an action the model prepared that the operator has to confirm in the
/// portal first, because it changes a record that can be sent.
/// </summary>
/// <remarks>
/// Every approval belongs to one organization, and every endpoint checks that the approval belongs
/// to the organization it is reached under when it decides anything: an approval number from
/// another organization reads as not found, an approval number from this organization with the
/// wrong action or target reads as one that can never be used, and neither tells the caller what
/// the one they had happens to be.
/// </remarks>
public interface IEmailActionApprovalController
{
    /// <summary>
    /// Adds one approval request, or hands back the one already pending for the same action on the
    /// same target.
    /// </summary>
    /// <remarks>
    /// What an approval is asked about is the same email job again and again, so the combination is
    /// unique: a request that repeats one already waiting gets it back instead of another one in
    /// the decider's inbox, for any caller and however many times it has been sent.
    /// </remarks>
    EmailActionApprovalRequestResult RequestApproval(int itemId, string action, string target, string summary, int? ticketId, GuardedActionCaller caller);

    /// <summary>
    /// The approval request by id, checked against the organization it belongs to; null when there
    /// is no request with that id or when the request belongs to another organization.
    /// </summary>
    EmailActionApprovalInfo? GetApproval(int itemId, int approvalId);

    /// <summary>
    /// The approval request by id, searched over every organization the caller can see; null when
    /// there is no request with that id or the caller cannot see its organization.
    /// </summary>
    EmailActionApprovalInfo? GetApprovalForDecision(int approvalId);

    /// <summary>
    /// Every organization the caller can see when itemId is null, otherwise the requests of that
    /// organization.
    /// </summary>
    List<EmailActionApprovalInfo> GetApprovals(int? itemId, bool includeDecided);

    /// <summary>
    /// Records the decision on a pending request over every organization the caller can see, and
    /// throws when somebody else decided it meanwhile or it expired.
    /// </summary>
    EmailActionApprovalInfo Decide(int approvalId, bool approve, string? comment);

    /// <summary>
    /// Marks an approved, unexpired request consumed, but only if it was issued for this action on
    /// this target of this organization. Returns false with the reason when it cannot be used,
    /// which covers pending, declined, expired or already consumed.
    /// </summary>
    bool TryConsume(int approvalId, int itemId, string action, string targetHash, out string reason);

    /// <summary>
    /// Puts a consumed approval back to approved, but only while it is the approval for this action
    /// on this target of this organization: the guarded action consumed it when it ran the check,
    /// and an action that then failed without changing anything must be able to use the decision
    /// again. Returns false when the approval is no longer restorable, which covers an unknown id
    /// or one that is not consumed.
    /// </summary>
    bool TryRestore(int approvalId, int itemId, string action, string targetHash);
}
