/*
 * Role template apply outcomes, 0 to 8 in declared order; Created is the default 0.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    public enum UserRoleTemplateApplyOutcome
    {
        Created,

        Updated,

        Unchanged,

        Skipped,

        Failed,

        SkippedLocalChanges,

        WouldCreate,

        WouldUpdate,

        WouldSkip
    }
}
