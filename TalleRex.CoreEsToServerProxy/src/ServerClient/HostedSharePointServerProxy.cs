namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's HostedSharePointServer proxy.
    /// </summary>
    public class HostedSharePointServerProxy : TalleRex.CoreEsToServerProxy.Proxy.HostedSharePointServer
    {
    }
}
