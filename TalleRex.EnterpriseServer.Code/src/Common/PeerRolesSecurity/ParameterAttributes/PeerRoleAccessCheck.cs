/*
 * Decides whether the caller may view, add or edit a peer role named by an action parameter.
 * Administrators pass, and resellers are refused when peer roles are hidden from them. Otherwise
 * the role id is read from the parameter, along with its owner when the argument is a whole
 * PeerRole, and a zero id is treated as a new role. For a stored role the checks run in order: the
 * caller owns the role, it is a visible system role for View, it is an inheritable role shared
 * down the ownership chain, and finally the caller has access to the owner user.
 */
using System.Reflection;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using Microsoft.AspNetCore.Mvc.Filters;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

public class PeerRoleAccessCheck : IParametersAccess
{
    public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
    {
        var currentUser = securityContext.User;

        // An admin by default has access to everything
        if (currentUser.IsInRole("Administrator"))
        {
            return true;
        }

        // Resellers having access to all peer roles adds unnecessary complexity
        if (currentUser.IsInRole("Reseller") && securityContext.IsPeerRolesHiddenForResellers())
        {
            return false;
        }

        var (peerRoleId, ownerId) = PeerRoleParameter(context, methodInfo);

        // Creating a new role through RolesSaveData
        if (peerRoleId == 0)
        {
            // Only AddEdit may create, and only with an owner the caller can reach; a bare id
            // argument has no owner, so an id of 0 from PeerRoleIdHelperAttribute always fails.
            return accessType == RoleAccessType.AddEdit && ownerId.HasValue && securityContext.HasAccessToUserId(ownerId.Value);
        }

        using var db = dbContextFactory.Value.Create();

        var rolesEntity = db.PeerRoles.FirstOrDefault(r => r.ID == peerRoleId);
        if (rolesEntity == null)
        {
            // An unknown id passes only for a plain Add; View, Edit and AddEdit on a missing role
            // are refused.
            return accessType == RoleAccessType.Add;
        }

        // On Edit or AddEdit the owner sent in the argument must match the stored owner, so an edit cannot
        // move a role to another owner. A bare id (owner null) always fails this.
        if ((accessType == RoleAccessType.Edit || accessType == RoleAccessType.AddEdit) && rolesEntity.OwnerUserId != ownerId)
        {
            throw new ArgumentException("Peer role owner doesn't match with the owner of the parameter");
        }

        if (rolesEntity.OwnerUserId == currentUser.EffectiveUserId)
        {
            return true;
        }

        if (accessType == RoleAccessType.View && securityContext.MaySeeSystemPeerRole(rolesEntity.SystemRole))
        {
            return true;
        }

        if (CheckViewAccessToInheritableRole(accessType, rolesEntity, currentUser, db))
        {
            return true;
        }

        return securityContext.HasAccessToUserId(rolesEntity.OwnerUserId);
    }

    private static bool CheckViewAccessToInheritableRole(RoleAccessType accessType, Data.Entity.Entities.PeerRolesEntity rolesEntity, EnterpriseServerPrincipal currentUser, EnterpriseServerContext db)
    {
        // Only View of a role whose Inheritable flag is true qualifies; a null flag counts as not
        // inheritable.
        if (accessType != RoleAccessType.View || !(rolesEntity.Inheritable.HasValue && rolesEntity.Inheritable.Value))
        {
            return false;
        }

        int parentResellerId;
        // A non-peer caller matches roles owned by its own owner; a peer is one level further
        // down, so the owner of its owner is looked up instead.
        if (!currentUser.IsPeer)
        {
            if (rolesEntity.OwnerUserId == currentUser.OwnerId)
            {
                return true;
            }

            parentResellerId = currentUser.OwnerId;
        }
        else
        {
            // First throws if the caller's owner has no user row; a null OwnerID never matches the
            // role owner and becomes 0 below.
            var currentAuthor = db.Users.Where(u => u.UserID == currentUser.OwnerId).Select(u => u.OwnerID).First();
            if (rolesEntity.OwnerUserId == currentAuthor)
            {
                return true;
            }

            //Check access to reseller who is parent of this peer or administrator
            parentResellerId = currentAuthor.GetValueOrDefault();
        }

        // A parent id of 0 skips the query; otherwise the role must be reshared to that reseller.
        // For example, role 12 reshared to reseller 5 passes a peer whose owner's owner is 5.
        if ((parentResellerId != 0) && db.PeerRoleReshares.Any(s =>
                s.PeerRoleId == rolesEntity.ID && s.ResellerId == parentResellerId))
        {
            return true;
        }

        return false;
    }

    private static (int, int?) PeerRoleParameter(ActionExecutingContext context, MethodInfo methodInfo)
    {
        // The first parameter carrying any AttributeValueHelperBase-derived marker decides. If
        // that marker is neither role marker the method throws, so other markers such as
        // ServerIdHelperAttribute must not come before the role parameter.
        foreach (var argument in methodInfo.GetParameters())
        {
            var attribute = argument.GetCustomAttribute(typeof(DocParameterAttributes.AttributeValueHelperBase));
            if (attribute != null && argument.Name != null)
            {
                if (attribute is PeerRoleIdHelperAttribute)
                {
                    var peerRoleId = (int?)context.ActionArguments[argument.Name];
                    if (!peerRoleId.HasValue)
                    {
                        throw new ArgumentException($"Parameter '{argument.Name}' is required but not provided in method '{methodInfo.Name}'.", argument.Name);
                    }

                    return (peerRoleId.Value, null);
                }

                if (attribute is PeerRoleHelperAttribute)
                {
                    // The cast accepts null, which is rejected next instead of failing on
                    // peerRole.Id.
                    var peerRole = (PeerRole)context.ActionArguments[argument.Name];
                    if (peerRole == null)
                    {
                        throw new ArgumentException($"Parameter '{argument.Name}' is required but not provided in method '{methodInfo.Name}'.", argument.Name);
                    }

                    return (peerRole.Id, peerRole.OwnerUserId);
                }

                throw new InvalidOperationException($"Unexpected attribute '{attribute.GetType()}' in method '{methodInfo.Name}'.");
            }
        }

        throw new InvalidOperationException($"Expected attribute '{nameof(PeerRoleIdHelperAttribute)}' or '{nameof(PeerRoleHelperAttribute)}' not found in method '{methodInfo.Name}'.");
    }
}
