namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's ServiceProvider proxy.
    /// </summary>
    public class ServiceProviderProxy : TalleRex.CoreEsToServerProxy.Proxy.ServiceProvider
    {
    }
}
