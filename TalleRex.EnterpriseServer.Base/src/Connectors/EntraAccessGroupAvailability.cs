/*
 * Availability of Entra access groups, and the reason a group can't be used. Each enum ends in
 * names that share earlier values.
 */
namespace TalleRex.EnterpriseServer.Base.Connectors
{
    public enum EntraAccessGroupAvailability
    {
        Available,
        TenantNotConnected,
        AppReadOnly,
        InsufficientPermissions,
        TenantMissing = TenantNotConnected,
        ReadOnlyTenant = AppReadOnly,
        WrongPermissionScope = InsufficientPermissions,
        /// <summary>
        /// Both WrongPermissionScope and NoPermission equal InsufficientPermissions, which is 3.
        /// </summary>
        NoPermission = InsufficientPermissions
    }

    public enum EntraAccessGroupUnusableReason
    {
        None,
        DynamicMembership,
        OnPremisesSynced,
        MailEnabledSecurity,
        RoleAssignable,
        MailEnabled = MailEnabledSecurity
    }
}
