namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's MicrosoftOnlineServices proxy.
    /// </summary>
    public class MicrosoftOnlineServicesProxy : TalleRex.CoreEsToServerProxy.Proxy.MicrosoftOnlineServices
    {
    }
}
