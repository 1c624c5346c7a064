/*
 * Hosts the Azure alert templates control and a message box; loading runs no logic.
 */
using System;
using System.Web;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.Azure
{
    public partial class SettingsAzureAlertTemplatesPolicy : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
                      
        }
    }
}
