/*
 * Shows divUpdatePanelScript on load only when IncludeUpdatePanelScript is set, which is false
 * unless assigned.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace TalleRex.Portal.UserControls
{
    public class JQueryLockScreenMessage : UserControl
    {
        protected HtmlGenericControl divUpdatePanelScript;
        public bool IncludeUpdatePanelScript { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            divUpdatePanelScript.Visible = IncludeUpdatePanelScript;
        }
    }
}
