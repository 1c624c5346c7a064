namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's OperatingSystem proxy.
    /// </summary>
    public class OperatingSystemProxy : TalleRex.CoreEsToServerProxy.Proxy.OperatingSystem
    {
    }
}
