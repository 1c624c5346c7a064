/*
 * Sign-in request input: credentials, external-login flag and type, two-factor code and provider,
 * recaptcha value, new password and client IP, with no validation of its own.
 */
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.Auth;

public sealed class AuthLogin
{
    public string Login { get; set; }
    public string Password { get; set; }
    public bool IsExternal { get; set; }
    public string TwoFactorCode { get; set; }
    public TwoFactorProvider TwoFactorProvider { get; set; }
    public string Recaptcha { get; set; }
    public string NewPassword { get; set; }
    public string Ip { get; set; }
    public ExternalLoginType ExternalLoginType { get; set; }
}
