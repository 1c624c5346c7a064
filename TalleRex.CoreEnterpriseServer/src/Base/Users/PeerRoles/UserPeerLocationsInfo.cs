/*
 * An internal class with no members; it holds no data.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Users.PeerRoles
{
    class UserPeerLocationsInfo
    {
    }
}
