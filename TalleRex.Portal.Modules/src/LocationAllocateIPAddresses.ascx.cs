/*
 * Page shell that hosts the IP address allocation control; its code-behind adds no logic.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.EnterpriseServer;
using TalleRex.Portal;

namespace TalleRex.Portal
{
    public partial class LocationAllocateIPAddresses : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
