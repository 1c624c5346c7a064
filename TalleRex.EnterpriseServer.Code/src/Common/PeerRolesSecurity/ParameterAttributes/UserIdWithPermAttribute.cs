/*
 * Checks whether the caller may reach the user given by an action parameter, which holds either a
 * user id or an object with a UserId property, for the configured access type. A general security
 * context check runs first. A non-peer Administrator then passes for any id, including 0; other
 * callers pass for themselves when allowed, and a peer may reach its own owner under
 * Add_Edit_View. Any other case is judged by the target's role and peer status, each paired with
 * its own PeerPerm and an optional alternative.
 */
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.Extensions;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

/// <summary>
/// Check the access to the user with specified permissions.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class UserIdWithPermAttribute(
    RoleAccessType accessType,
    PeerPerm customerPermission = PeerPerm.View,
    PeerPerm peerPermission = PeerPerm.View_Peer,
    PeerPerm peerAdminPermission = PeerPerm.Edit_Administrator,
    PeerPerm resellerPermission = PeerPerm.Add,
    bool allowAccessToYourself = true,
    PeerPerm alternativeCustomerPermission = PeerPerm.View,
    PeerPerm alternativePeerPermission = PeerPerm.View_Peer,
    PeerPerm alternativePeerAdminPermission = PeerPerm.Edit_Administrator,
    PeerPerm alternativeResellerPermission = PeerPerm.Add,
    bool useAlternativePermissions = false)
    : Attribute, IParameterAccessAttribute
{

    /// <summary>
    /// Gets or sets whether the owner of a peer may be edited by that peer.
    /// </summary>
    public bool AllowEditingOwnerOfPeer { get; init; }

    /// <summary>
    /// Checks the access to the user.
    /// </summary>
    /// <param name="value">The user identifier or has the UserId property</param>
    /// <param name="securityContext">A security context</param>
    /// <param name="error">An error</param>
    /// <returns>True in case of successful check of access</returns>
    public bool CheckAccess(object value, SecurityContext securityContext, out string error)
    {
        ArgumentNullException.ThrowIfNull(securityContext, nameof(securityContext));

        // Any exception in the checks below, including one from the security context, is turned
        // into a false result with its message as the error.
        try
        {
            securityContext.CheckAccess();

            // A null argument is let through without a user check.
            if (value == null)
            {
                error = null;

                return true;
            }

            var userId = value.CastOrGetFromProperty<int>("UserId");
            error = CheckAccessByUserType(userId, securityContext);

            return error == null;
        }
        catch (Exception e)
        {
            error = e.Message;

            return false;
        }
    }

    private string CheckAccessByUserType(int targetUserId, SecurityContext securityContext)
    {
        // Zero passes only for a non-peer Administrator; a peer of an Administrator is refused.
        if (targetUserId == 0)
        {
            if (!securityContext.User.IsInRole("Administrator") || securityContext.User.IsPeer)
            {
                return "A user id is required.";
            }

            return null;
        }

        // Compares User.UserId with the target, and allowAccessToYourself can turn this shortcut
        // off.
        if (allowAccessToYourself && securityContext.User.UserId == targetUserId)
        {
            return null;
        }

        var isAdmin = securityContext.User.IsInRole("Administrator");
        if (isAdmin && !securityContext.User.IsPeer)
        {
            return null;
        }

        // Reaching the owner needs View access or AllowEditingOwnerOfPeer, plus Add_Edit_View for
        // the access type; failing either falls through to the role checks below rather than
        // refusing.
        if (securityContext.User.IsPeer && securityContext.User.OwnerId == targetUserId)
        {
            if (accessType == RoleAccessType.View || AllowEditingOwnerOfPeer)
            {
                if (securityContext.HasPeerPerm(PeerPerm.Add_Edit_View, accessType))
                {
                    return null;
                }
            }
        }

        var targetUser = securityContext.GetUserById(targetUserId);

        switch (targetUser.Role)
        {
            case UserRole.Administrator:
                // A non-peer Administrator has already returned, so a caller reaching here in the
                // Administrator role is a peer and also needs the admin permission.
                if (!securityContext.User.IsInRole("Administrator"))
                {
                    return
                        $"Only Administrator or Peer of Administrator can get access to Administrator with Id {targetUserId}.";
                }

                if (!HasPermission(securityContext, peerAdminPermission, alternativePeerAdminPermission))
                {
                    return GetError(peerAdminPermission, alternativePeerAdminPermission);
                }

                break;

            case UserRole.Reseller:
                // Peer targets use peerPermission whatever their role; non-peer resellers use
                // resellerPermission, which defaults to Add.
                if (targetUser.IsPeer)
                {
                    if (!HasPermission(securityContext, peerPermission, alternativePeerPermission))
                    {
                        return GetError(peerPermission, alternativePeerPermission);
                    }
                }
                else if (!HasPermission(securityContext, resellerPermission, alternativeResellerPermission))
                {
                    return GetError(resellerPermission, alternativeResellerPermission);
                }

                break;

            case UserRole.User:
                if (targetUser.IsPeer)
                {
                    if (!HasPermission(securityContext, peerPermission, alternativePeerPermission))
                    {
                        return GetError(peerPermission, alternativePeerPermission);
                    }
                }
                else if (!HasPermission(securityContext, customerPermission, alternativeCustomerPermission))
                {
                    return GetError(customerPermission, alternativeCustomerPermission);
                }

                break;

            default:
                // Any other role throws, and the catch in CheckAccess turns that into the error
                // text.
                throw new ArgumentOutOfRangeException("Role");
        }

        return null;
    }

    private bool HasPermission(SecurityContext securityContext, PeerPerm primaryPermission, PeerPerm alternativePermission)
    {
        // The alternative is tried only when useAlternativePermissions is set, and both
        // permissions are checked for the same accessType.
        if (securityContext.HasPeerPerm(primaryPermission, accessType))
        {
            return true;
        }

        return useAlternativePermissions && securityContext.HasPeerPerm(alternativePermission, accessType);
    }

    private string GetError(PeerPerm primaryPermission, PeerPerm alternativePermission)
    {
        // Both permissions are named only when alternatives are on and they differ. With the
        // default View and View for customers, only one is named; for View access the message
        // reads "... doesn't have permission View.View."
        return useAlternativePermissions && primaryPermission != alternativePermission
            ? $"User with Peer Role doesn't have permission {primaryPermission.ToString()}.{accessType.ToString()} or {alternativePermission.ToString()}.{accessType.ToString()}."
            : $"User with Peer Role doesn't have permission {primaryPermission.ToString()}.{accessType.ToString()}.";
    }
}
