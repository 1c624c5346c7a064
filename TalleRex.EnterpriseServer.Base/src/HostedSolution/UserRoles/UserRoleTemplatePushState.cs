
/*
 * States of a user-role template push: Running (0, the default), then Completed and Failed.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    public enum UserRoleTemplatePushState
    {
        Running = 0,
        Completed,
        Failed
    }
}
