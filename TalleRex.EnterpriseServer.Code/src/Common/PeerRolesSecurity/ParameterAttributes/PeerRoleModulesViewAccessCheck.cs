/*
 * Decides whether the caller may view a stored peer role named by a PeerRoleIdHelperAttribute
 * parameter, with no PeerPerm involved. Administrators pass, and the caller's own effective peer
 * role passes without a database query. Otherwise the role is loaded and passes if the caller owns
 * it, may see it as a system role, inherits it from its owner chain, or has access to its owner
 * user. A zero id or an unknown role throws instead of returning false.
 */
using System.Reflection;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using Microsoft.AspNetCore.Mvc.Filters;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

/// <summary>
/// Possibility to see available roles with at least one access allowed for current user.
/// </summary>
public class PeerRoleModulesViewAccessCheck : IAnyRoleParametersAccess
{
    public bool HasAccess(ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext)
    {
        var currentUser = securityContext.User;

        // An administrator by default has access to everything
        if (currentUser.IsInRole("Administrator"))
        {
            return true;
        }

        var (peerRoleId, _) = PeerRoleParameter(context, methodInfo);

        if (peerRoleId == 0)
        {
            throw new InvalidOperationException("The existing role identifier cannot be equal to 0.");
        }

        // The caller's effective role id, derived from its own role and the account type, is
        // matched before any database access.
        if (securityContext.GetEffectivePeerRoleId(currentUser.PeerRoleId, securityContext.AccountType) == peerRoleId)
        {
            return true;
        }

        using var db = dbContextFactory.Value.Create();
        var rolesEntity = db.PeerRoles.FirstOrDefault(r => r.ID == peerRoleId);
        if (rolesEntity == null)
        {
            throw new EntityNotFoundException(nameof(Data.Entity.Entities.PeerRolesEntity), peerRoleId);
        }

        if (rolesEntity.OwnerUserId == currentUser.EffectiveUserId)
        {
            return true;
        }

        if (securityContext.MaySeeSystemPeerRole(rolesEntity.SystemRole))
        {
            return true;
        }

        if (CheckViewAccessToInheritableRole(rolesEntity, currentUser, db))
        {
            return true;
        }

        return securityContext.HasAccessToUserId(rolesEntity.OwnerUserId);
    }

    /// <summary>
    /// Narrower than the version in PeerRoleAccessCheck: only a role owned by the caller's owner
    /// (non-peer) or by the owner's owner (peer) qualifies, and no reshare lookup is made.
    /// </summary>
    private static bool CheckViewAccessToInheritableRole(Data.Entity.Entities.PeerRolesEntity rolesEntity, EnterpriseServerPrincipal currentUser, EnterpriseServerContext db)
    {
        if (!(rolesEntity.Inheritable.HasValue && rolesEntity.Inheritable.Value))
        {
            return false;
        }

        if (!currentUser.IsPeer)
        {
            if (rolesEntity.OwnerUserId == currentUser.OwnerId)
            {
                return true;
            }
        }
        else
        {
            // First throws if the caller's owner has no user row; a null OwnerID never matches the
            // role owner.
            var currentAuthor = db.Users.Where(u => u.UserID == currentUser.OwnerId).Select(u => u.OwnerID).First();
            if (rolesEntity.OwnerUserId == currentAuthor)
            {
                return true;
            }
        }

        return false;
    }

    private static (int, int?) PeerRoleParameter(ActionExecutingContext context, MethodInfo methodInfo)
    {
        // Only PeerRoleIdHelperAttribute is looked for, other markers are skipped, and the owner
        // slot is always null.
        foreach (var argument in methodInfo.GetParameters())
        {
            if (argument.GetCustomAttribute(typeof(PeerRoleIdHelperAttribute)) != null && argument.Name != null)
            {
                var peerRoleId = (int?)context.ActionArguments[argument.Name];
                if (!peerRoleId.HasValue)
                {
                    throw new ArgumentException($"Parameter '{argument.Name}' is required but not provided in method '{methodInfo.Name}'.", argument.Name);
                }

                return (peerRoleId.Value, null);
            }
        }

        throw new InvalidOperationException($"Expected attribute '{nameof(PeerRoleIdHelperAttribute)}' not found in method '{methodInfo.Name}'.");
    }
}
