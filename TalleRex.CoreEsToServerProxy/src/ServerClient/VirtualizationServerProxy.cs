namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's VirtualizationServer2016 proxy.
    /// </summary>
    public class VirtualizationServerProxy : TalleRex.CoreEsToServerProxy.Proxy.VirtualizationServer2016
    {
    }
}
