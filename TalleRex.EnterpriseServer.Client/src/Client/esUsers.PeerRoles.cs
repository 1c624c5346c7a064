using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The esUsers calls of the portal's peer role and peer location screens in the forms they make: a role read by
    /// its id and the user whose role list holds it (esUsers/GetPeerRole, as the portal's PeerRole), its modules
    /// cleared (esUsers/ClearPeerRoleModules), and the peer locations set with the user id
    /// inside the info.
    /// </summary>
    public partial class esUsers
    {
        public PeerRole GetUserPeerRole(int id, int userId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PeerRole, object>(EnviromentHelper.GetUri("esUsers/GetPeerRole"), new { id, userId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int ClearPeerRoleModules(int peerRoleId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/ClearPeerRoleModules"), new { peerRoleId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int SetUserPeerLocations(UserPeerLocationsInfo info)
        {
            return SetUserPeerLocations(info.UserId, info);
        }
    }
}
