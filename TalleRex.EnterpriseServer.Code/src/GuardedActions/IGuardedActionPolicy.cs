/*
 * Reports whether a guarded action is enabled for a bot policy key.
 */
namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    public interface IGuardedActionPolicy
    {
        bool IsEnabled(string botPolicyKey);
    }
}
