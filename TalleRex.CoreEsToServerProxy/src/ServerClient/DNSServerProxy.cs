namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's DNSServer proxy.
    /// </summary>
    public class DNSServerProxy : TalleRex.CoreEsToServerProxy.Proxy.DNSServer
    {
    }
}
