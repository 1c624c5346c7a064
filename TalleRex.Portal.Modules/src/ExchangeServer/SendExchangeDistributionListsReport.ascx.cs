/*
 * Hosts the send-report task control, assigning it the distribution lists report task on every
 * load. When the control signals exit, the page returns to the distribution lists view for the
 * current item and package.
 */
using System;
using System.Web;
using System.Web.UI;

using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using TalleRex.Providers;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.ExchangeServer
{
    public class SendExchangeDistributionListsReport : TalleRexModuleBase
    {

        protected EnableAsyncTasksSupport asyncTasks;
        protected System.Web.UI.WebControls.Localize locTitle;
        protected TalleRex.Portal.ScheduleTaskControls.RunSendReportTask RunReport;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Set on postbacks too, so the control always knows its task.
            RunReport.ControledTaskId = "SCHEDULE_TASK_EXCHANGE_DISTRIBUTION_LISTS_REPORT";
        }

        protected void RunReport_OnExitFromPage(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "dlists", "SpaceID=" + PanelSecurity.PackageId));
        }
    }
}
