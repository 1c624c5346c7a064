namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's WebServer proxy.
    /// </summary>
    public class WebServerProxy : TalleRex.CoreEsToServerProxy.Proxy.WebServer
    {
    }
}
