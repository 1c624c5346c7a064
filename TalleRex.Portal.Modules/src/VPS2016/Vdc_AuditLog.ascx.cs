/*
 * Hosts an audit log control as a module and hides the module's standard header every time the
 * page loads.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal;

namespace TalleRex.Portal.VPS2016
{
    public partial class VdcAuditLog : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            this.HideModuleHeader();
        }
    }
}
