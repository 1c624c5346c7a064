using TalleRex.EnterpriseServer.Base.GuardedActions;

namespace TalleRex.EnterpriseServer.Code.GuardedActions;

/// <summary>
/// One look at one approval request, of the kind the approval email carries.
/// </summary>
/// <param name="Outcome">How the look went.</param>
/// <param name="Facts">What the request says once read here; <c>null</c> unless there is one.</param>
public sealed record ApprovalLookup(ApprovalLookupOutcome Outcome, ApprovalMessageFacts? Facts = null);
