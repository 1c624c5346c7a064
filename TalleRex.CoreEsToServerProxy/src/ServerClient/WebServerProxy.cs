namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's WebServer proxy.
    /// </summary>
    public class WebServerProxy : TalleRex.CoreEsToServerProxy.Proxy.WebServer
    {
        /// <summary>
        /// CommonUrlRewriteForAllWebsitesTask's call. The server agent's WebServer service has no call that sets
        /// URL rewrite rules, so it is refused the way the other proxies refuse calls the agent lacks.
        /// </summary>
        public void SetCommonUrlRewriteRules(TalleRex.Providers.Web.WebVirtualDirectory directory)
        {
            throw new System.NotSupportedException("The server agent's WebServer service has no call that sets URL rewrite rules.");
        }
    }
}
