namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's StorageSpaceServices proxy.
    /// </summary>
    public class CynedexStorageSpacesProxy : TalleRex.CoreEsToServerProxy.Proxy.StorageSpaceServices
    {
    }
}
