namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's DatabaseServer proxy.
    /// </summary>
    public class DatabaseServerProxy : TalleRex.CoreEsToServerProxy.Proxy.DatabaseServer
    {
    }
}
