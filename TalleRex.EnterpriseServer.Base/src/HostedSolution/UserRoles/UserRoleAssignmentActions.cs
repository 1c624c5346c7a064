/*
 * The two action strings, each equal to its own constant name.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    public static class UserRoleAssignmentActions
    {
        public const string Assigned = "Assigned";
        public const string Removed = "Removed";
    }
}
