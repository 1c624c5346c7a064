/*
 * Contract for external sign-in per destination: an enabled check, a challenge URL, and login data
 * built from returned key-value arguments, plus one logout URL.
 */
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.ExternalLogin
{
    public interface IExternalLoginController
    {
        string LogoutUrl { get; }

        string GetChallengeUrl(ExternalLoginDest destination);

        string GetExternalLoginData(ExternalLoginDest destination, KeyValue[] args);

        bool IsEnabled(ExternalLoginDest destination);
    }
}
