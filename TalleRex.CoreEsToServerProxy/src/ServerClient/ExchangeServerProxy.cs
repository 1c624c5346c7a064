namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's ExchangeServer proxy.
    /// </summary>
    public class ExchangeServerProxy : TalleRex.CoreEsToServerProxy.Proxy.ExchangeServer
    {
    }
}
