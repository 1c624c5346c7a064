/*
 * Guarded action execution states, stored as a byte and numbered from one.
 */
namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    public enum GuardedActionExecutionStatus : byte
    {
        Started = 1,
        Succeeded = 2,
        Failed = 3,
        Reverted = 4,
        Expired = 5
    }
}
