/*
 * Access group states 0 to 5, followed by short names sharing those values; Healthy, the default
 * 0, is also Ok.
 */
namespace TalleRex.EnterpriseServer.Base.Connectors
{
    public enum ConnectorAccessGroupStatus
    {
        Healthy,
        GroupNotFound,
        GroupUnusable,
        TenantNotConnected,
        InsufficientPermissions,
        ReadFailed,
        Ok = Healthy,
        NotFound = GroupNotFound,
        Unusable = GroupUnusable,
        NoPermission = InsufficientPermissions,
        ConsentMissing = TenantNotConnected,
        Error = ReadFailed
    }
}
