/*
 * Two-step guard: Authorize returns a decision, and Complete later takes that same request and
 * decision together with the outcome.
 */
namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    public interface IGuardedActionService
    {
        GuardedActionDecision Authorize(GuardedActionRequest request);
        void Complete(GuardedActionRequest request, GuardedActionDecision decision, GuardedActionOutcome outcome);
    }
}
