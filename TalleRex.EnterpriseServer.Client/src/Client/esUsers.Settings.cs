using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Client
{
    // Two esUsers operations that the portal calls (settings of another user, which the enterprise server serves as
    // esUsers/GetUserSettings; a module added to a peer role), in the pair form of the other esUsers files.
    // AddPeerRoleModule posts the module as the whole body.
    public partial class esUsers
    {
        public UserSettings GetSettingsFromOtherUser(int userId, string settingsName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserSettings, object>(EnviromentHelper.GetUri("esUsers/GetUserSettings"), new { userId, settingsName }));
            return response.EnsureSuccessWithData();
        }

        public async Task<UserSettings> GetSettingsFromOtherUserAsync(int userId, string settingsName)
        {
            var response = await SendPostRequestAsync<UserSettings, object>(EnviromentHelper.GetUri("esUsers/GetUserSettings"), new { userId, settingsName }, true);
            return response.EnsureSuccessWithData();
        }

        public int AddPeerRoleModule(PeerRoleModule peerRoleModule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/AddPeerRoleModule"), peerRoleModule));
            return response.EnsureSuccessWithData();
        }

        public async Task<int> AddPeerRoleModuleAsync(PeerRoleModule peerRoleModule)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/AddPeerRoleModule"), peerRoleModule, true);
            return response.EnsureSuccessWithData();
        }

        // The portal's form (its modules pass only the settings): the settings carry the user they belong to.
        public int UpdateUserSettings(UserSettings settings)
            => UpdateUserSettings(settings.UserId, settings);
    }
}
