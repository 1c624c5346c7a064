/*
 * Caller identity for guarded actions: user id, an organization access check, and caller details.
 */
namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    public interface IGuardedActionIdentity
    {
        int UserId { get; }
        bool HasAccessToOrganization(int itemId);
        GuardedActionCaller GetCaller();
    }
}
