namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's RemoteDesktopServices proxy.
    /// </summary>
    public class RemoteDesktopServicesProxy : TalleRex.CoreEsToServerProxy.Proxy.RemoteDesktopServices
    {
    }
}
