/*
 * Validates an organization item id read from the argument by CastOrGetFromProperty. A nonzero id
 * goes to the security context's access check. An id of 0 means no organization, and it is allowed
 * or refused according to the permission and access type given to the constructor, AllowZero,
 * NullRequiresAdmin and the caller's administrator status.
 */
#nullable disable
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.Extensions;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class OrgItemIdAttribute : Attribute, IParameterAccessAttribute
    {
        private readonly PeerPerm? _permWhenNull;
        /// <summary>
        /// Used only together with _permWhenNull, and defaults to Get when the constructor does not
        /// supply it.
        /// </summary>
        private readonly RoleAccessType _typeWhenNull = RoleAccessType.Get;

        public OrgItemIdAttribute() { }
        public OrgItemIdAttribute(PeerPerm permWhenNull) => _permWhenNull = permWhenNull;
        public OrgItemIdAttribute(PeerPerm permWhenNull, RoleAccessType typeWhenNull)
        {
            _permWhenNull = permWhenNull;
            _typeWhenNull = typeWhenNull;
        }

        /// <summary>
        /// When true, a plain int OrgItemId of zero is accepted without an administrator account.
        /// </summary>
        public bool AllowZero { get; init; }

        /// <summary>
        /// When true, a missing OrgItemId requires a root account type.
        /// </summary>
        public bool NullRequiresAdmin { get; init; }

        public bool CheckAccess(object value, SecurityContext securityContext, out string error)
        {
            ArgumentNullException.ThrowIfNull(securityContext);
            try
            {
                var v = value.CastOrGetFromProperty<int>("ItemId", "OrgItemId");
                // Applies only to a plain int argument when no permission was given and AllowZero
                // is off. For example, an int 0 from a non-administrator is refused here, while
                // the same 0 under a permWhenNull falls through to the permission check below.
                if (v == 0 && value is int && !_permWhenNull.HasValue && !AllowZero && !securityContext.IsAdministrator)
                {
                    error = "An organization is required.";
                    return false;
                }
                if (v == 0)
                {
                    if (_permWhenNull.HasValue && !securityContext.HasPeerPerm(_permWhenNull.Value, _typeWhenNull))
                    {
                        error = $"An organization is required: the '{_permWhenNull.Value}.{_typeWhenNull}' peer role permission is needed to omit it.";
                        return false;
                    }
                    // This tests the Administrator flag of AccountType, which is a separate check
                    // from IsAdministrator above.
                    if (NullRequiresAdmin && !securityContext.AccountType.HasFlag(PeerPermContext.Administrator))
                    {
                        error = "An organization is required.";
                        return false;
                    }
                }
                else
                {
                    securityContext.CheckAccess(v);
                }
                error = null;
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }
    }
}
