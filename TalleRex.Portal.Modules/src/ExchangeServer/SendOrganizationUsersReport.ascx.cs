/*
 * Configures the embedded report-task control with the organization users report task id on every
 * load, and returns to the organization's users list when that control signals exit.
 */
using System;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class SendOrganizationUsersReport : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            RunOrganizationUsersReport.ControledTaskId = "SCHEDULE_TASK_ORGANIZATION_USERS_REPORT";
        }

        protected void RunOrganizationUsersReport_OnExitFromPage(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "users", "SpaceID=" + PanelSecurity.PackageId.ToString()));
        }
    }
}
