/*
 * Declares issuing, verifying and public-key retrieval for device tokens; Verify reports the
 * expiry through an out parameter.
 */
using System;
using TalleRex.EnterpriseServer.Base.System;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public interface ITelemetryHubTokenService
    {
        TelemetryHubTokenResult Issue(string subject, int deviceId);

        TelemetryTokenCheck Verify(string token, int deviceId, out DateTimeOffset expiresAt);

        string GetTokenPublicKey();
    }
}
