using System.Threading;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The esAuthentication calls of the portal's sign-in screens (captcha, restore code, external login settings,
    /// logotype) that esAuthentication.cs lacks, on the routes and bodies of 036's esAuthenticationController, as
    /// the rest of this proxy. No controller of 023 serves them: each answers as the server answers.
    /// </summary>
    public partial class esAuthentication
    {
        public RechaptchaSettings GetRecaptchaSettings()
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<RechaptchaSettings, object>(
                EnviromentHelper.GetUri("esAuthentication/GetRecaptchaSettings"), new { }, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        public int VerifyRestoreCode(string username, string code, string ip)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esAuthentication/VerifyRestoreCode"), new { username, code, ip }, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        public void SendManyUsernamesLoginFailEmailNotification(string[] loginNames, string ip)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esAuthentication/SendManyUsernamesLoginFailEmailNotification"), new { loginNames, ip }, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
        }

        public UserSettings GetExternalLoginSettings(ExternalLoginDest dest)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserSettings, object>(
                EnviromentHelper.GetUri("esAuthentication/GetExternalLoginSettings/" + (int)dest), new { }, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        public string GetLogotypeImageData()
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
                EnviromentHelper.GetUri("esAuthentication/GetLogotypeImageData"), new { }, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }
    }
}
