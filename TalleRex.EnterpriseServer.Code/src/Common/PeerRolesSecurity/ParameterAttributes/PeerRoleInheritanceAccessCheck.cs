/*
 * Decides whether a user may take on a peer role, with both ids read from the action arguments
 * named peerRoleId and userId. Administrators pass, and resellers with hidden peer roles are
 * refused. Otherwise callers may act only for themselves: on a role they own or, as a reseller, on
 * an inheritable role owned by user id 1.
 */
using System.Reflection;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data;
using Microsoft.AspNetCore.Mvc.Filters;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

public class PeerRoleInheritanceAccessCheck : IParametersAccess
{
    public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, Base.Users.PeerRoles.RoleAccessType accessType)
    {
        var currentUser = securityContext.User;

        // An admin by default has rights to everything
        if (currentUser.IsInRole("Administrator"))
        {
            return true;
        }

        // Resellers having access to all peer roles adds unnecessary complexity
        if (currentUser.IsInRole("Reseller") && securityContext.IsPeerRolesHiddenForResellers())
        {
            return false;
        }

        // Null values become 0, which then fails the self check or the role id check below.
        var peerRoleId = ((int?)context.ActionArguments["peerRoleId"]).GetValueOrDefault();
        var userId = ((int?)context.ActionArguments["userId"]).GetValueOrDefault();

        if (currentUser.EffectiveUserId != userId)
        {
            return false;
        }

        if (peerRoleId == 0)
        {
            return false;
        }

        using var db = dbContextFactory.Value.Create();
        var rolesEntity = db.PeerRoles.FirstOrDefault(r => r.ID == peerRoleId);
        if (rolesEntity == null)
        {
            return false;
        }

        if (rolesEntity.OwnerUserId == userId)
        {
            return true;
        }

        // The stored RoleID of userId must also be Reseller, checked in the database in addition
        // to the caller's role claim.
        if (rolesEntity.OwnerUserId == 1 && (rolesEntity.Inheritable ?? false) && currentUser.IsInRole("Reseller") && db.Users.Where(u => u.UserID == userId).Select(u => u.RoleID).FirstOrDefault() == (int)TalleRex.EnterpriseServer.Base.Users.UserRole.Reseller)
        {
            return true;
        }
        return false;
    }
}
