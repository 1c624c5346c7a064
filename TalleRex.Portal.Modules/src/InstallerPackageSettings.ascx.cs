/*
 * User control code-behind whose page load handler is empty, so the control adds no server-side
 * behavior of its own.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ES = TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal
{
    public partial class InstallerPackageSettings : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
