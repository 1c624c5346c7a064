namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's Organizations proxy.
    /// </summary>
    public class OrganizationsProxy : TalleRex.CoreEsToServerProxy.Proxy.Organizations
    {
    }
}
