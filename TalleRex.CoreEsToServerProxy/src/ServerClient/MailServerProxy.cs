namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's MailServer proxy.
    /// </summary>
    public class MailServerProxy : TalleRex.CoreEsToServerProxy.Proxy.MailServer
    {
    }
}
