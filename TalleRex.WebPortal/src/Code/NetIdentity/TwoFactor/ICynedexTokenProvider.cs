/*
 * ASP.NET Identity two-factor token provider for UserInfo with int keys, adding provider name,
 * required field and setting-error text.
 */
using Microsoft.AspNet.Identity;
using TalleRex.EnterpriseServer;

namespace TalleRex.WebPortal.Code.NetIdentity.TwoFactor
{
    public interface ICynedexTokenProvider : IUserTokenProvider<UserInfo, int>
    {
        string ProviderName { get; }
        string RequiredField { get; }
        string SettingErrors { get; }
    }
}
