/*
 * Request and result shapes for device sign-in. A client initiates with a device Guid and gets a
 * session id and login URL. It then polls with that session id for status, username, token or
 * error, and refreshes an agent token with a refresh token and device Guid.
 */
using System;
using TalleRex.EnterpriseServer.Base.Security;

namespace TalleRex.EnterpriseServer.Base.Auth;

public class DeviceAuthInitiateRequest
{
    public Guid DeviceGuid { get; set; }
    public string LoginHint { get; set; }
}

public class DeviceAuthInitiateResult
{
    public string SessionId { get; set; }
    public string LoginUrl { get; set; }
}

public class DeviceAuthPollRequest
{
    public string SessionId { get; set; }
}

public class DeviceAuthPollResult
{
    public string Status { get; set; }
    public string Username { get; set; }
    public JwtCynedexToken Token { get; set; }
    public string Error { get; set; }
}

public class DeviceAuthSession
{
    public Guid DeviceGuid { get; set; }
    public string LoginHint { get; set; }
    /// <summary>
    /// Each new session starts with the status "pending".
    /// </summary>
    public string Status { get; set; } = "pending";
    public string Username { get; set; }
    public JwtCynedexToken Token { get; set; }
    public string Error { get; set; }
}

public class RefreshAgentTokenRequest
{
    public string RefreshToken { get; set; }
    public Guid DeviceGuid { get; set; }
}
