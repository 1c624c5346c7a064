/*
 * Outcome of an external sign-in, implementing IExternalLoginResponse: a result code, redirect and
 * logout URLs, user name, identity, external token, login type and a list of peers.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.Auth;

public class ExternalAuthResult : IExternalLoginResponse
{
    public ExternalAuthResultCode Result { get; set; }
    public string RedirectUrl { get; set; }
    public string UserName { get; set; }
    public string Identity { get; set; }
    public string ExternalToken { get; set; }

    public ExternalLoginType LoginType { get; set; }

    public string LogoutUrl { get; set; }

    public IList<ExternalAuthResultPeer> Peers { get; set; }
}
