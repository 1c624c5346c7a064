/*
 * Holds a legacy sign-in's user and token on top of an external login response.
 */
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.Auth;

public class LegacyAuthResult : ExternalLoginResponse
{
    public UserInfo User { get; set; }

    public string Token { get; set; }

    /// <summary>
    /// Success needs both a non-empty token and a non-null user.
    /// </summary>
    public bool IsSuccess => !string.IsNullOrEmpty(Token) && User != null;
}
