/*
 * Shows a download link for the Windows agent: on the first request Page_Load asks the enterprise
 * services for the agent URL and, when one comes back, makes hypDownloadAgent visible and points
 * it at that URL.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class DownloadAgentLink : System.Web.UI.UserControl
    {
        public string Text
        {
            get
            {
                return this.hypDownloadAgent.Text;
            }
            set
            {
                this.hypDownloadAgent.Text = value;
            }
        }
   
        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks skip the service call and rely on the link's view state.
            if(IsPostBack)
                return;            

            var url = ES.Services.WindowsAgent.GetDownloadAgentUrl();
            if (url == null)
                return;

            hypDownloadAgent.Visible = true;
            hypDownloadAgent.NavigateUrl = url;
        }
    }
}
