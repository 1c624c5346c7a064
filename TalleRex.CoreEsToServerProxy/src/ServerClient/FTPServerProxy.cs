namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's FTPServer proxy.
    /// </summary>
    public class FTPServerProxy : TalleRex.CoreEsToServerProxy.Proxy.FTPServer
    {
    }
}
