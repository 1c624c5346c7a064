using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The anonymous branding policy as the portal's page footer asks for it through ES.Services.Authentication:
    /// the enterprise server serves it as esAuth/GetBrandingPolicy, asked with the API key like esAuth asks it.
    /// </summary>
    public partial class esAuthentication : ServiceProxy
    {
        public UserSettings GetBrandingPolicy()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserSettings, object>(EnviromentHelper.GetUri("esAuth/GetBrandingPolicy"), new { }, true));
            return response.EnsureSuccessWithData();
        }
    }
}
