using System;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    /// <summary>
    /// Decides whether a caller may view role names: a peer needs the user roles permission.
    /// </summary>
    public static class UserRolesViewAccess
    {
        public static bool CanView(bool isPeer, Func<bool> hasUserRolesPermission)
        {
            // Non-peers are allowed without calling the permission check at all.
            return !isPeer || hasUserRolesPermission();
        }
    }
}
