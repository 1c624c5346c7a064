namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's EmailSecurity proxy.
    /// </summary>
    public partial class EmailSecurityProxy : TalleRex.CoreEsToServerProxy.Proxy.EmailSecurity
    {
    }
}
