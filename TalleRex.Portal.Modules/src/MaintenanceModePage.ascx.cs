/*
 * Code-behind for the maintenance mode notice, holding only a localized text control and an empty
 * load handler.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace TalleRex.Portal
{
    public class MaintenanceModePage : TalleRexModuleBase
    {
        protected Localize locMaintenanceMode;

        protected void Page_Load(object sender, EventArgs e)
        {

        } 
    }
}
