namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's AutoDiscovery proxy.
    /// </summary>
    public class AutoDiscoveryProxy : TalleRex.CoreEsToServerProxy.Proxy.AutoDiscovery
    {
    }
}
