/*
 * Kinds of connector recommendation, covering licences, seats, storage, SSO and access group
 * health. The values are implicit ordinals starting at 0.
 */
namespace TalleRex.EnterpriseServer.Code.Connectors.Models;

public enum ConnectorRecommendationType
{
    LicenseOnDeletedUser,
    LicenseOnUnmatchedUser,
    UnassignedSeats,
    UnusedSeat,
    LicenseOnSuspendedUser,
    StorageOnInactiveUser,
    OrphanedSharedStorage,
    StorageAllowanceNearlyFull,
    SsoUnhealthy,
    AccessGroupMemberWithoutSeat,
    SeatHolderNotInAccessGroup,
    AccessGroupUnhealthy
}
