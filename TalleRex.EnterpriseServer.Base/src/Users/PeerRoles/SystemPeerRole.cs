/*
 * Built-in peer roles, Admin 1, Reseller 2 and Customer 3, the same numbers as the first three
 * UserRole members.
 */
namespace TalleRex.EnterpriseServer.Base.Users.PeerRoles
{
    public enum SystemPeerRole
    {
        Admin = 1,
        Reseller = 2,
        Customer = 3,
    }
}
