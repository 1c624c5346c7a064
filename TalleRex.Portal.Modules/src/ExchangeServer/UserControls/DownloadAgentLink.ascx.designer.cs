namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class DownloadAgentLink
    {
        protected global::System.Web.UI.WebControls.HyperLink hypDownloadAgent;
    }
}
