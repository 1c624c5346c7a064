/*
 * Records state around a guarded action: a before-state object, exposed as JSON, and a result
 * summary.
 */
namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    public interface IGuardedActionContext
    {
        void CaptureBeforeState(object state);
        void SetResult(string summary);

        string BeforeStateJson { get; }
        string ResultSummary { get; }
    }
}
