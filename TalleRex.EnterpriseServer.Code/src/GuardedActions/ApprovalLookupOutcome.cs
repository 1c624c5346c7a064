/*
 * Three results of an approval lookup: found, not found, or unavailable.
 */
namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    public enum ApprovalLookupOutcome
    {
        Found,
        NotFound,
        Unavailable
    }
}
