/*
 * Hosts a control for allocating the package's IP addresses, plus async task support, as a module,
 * and hides the module header on each page load.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.Portal;
using TalleRex.WebPortal;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.VPS2016
{
    public partial class VdcAddExternalAddress : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            this.HideModuleHeader();
        }
    }
}
