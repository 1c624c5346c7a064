/*
 * Hosts the send-report task control for distribution lists, giving it its scheduled task id and
 * returning to the distribution lists page when the user leaves.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.ExchangeOnline
{
	public partial class SendExchangeOnlineDistributionListsReport : TalleRexModuleBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			// Set on every request, not only the first, so the control has its task id on
			// postbacks too.
			RunReport.ControledTaskId = "SCHEDULE_TASK_EXCHANGEONLINE_DISTRIBUTION_LISTS_REPORT";
		}

		protected void RunReport_OnExitFromPage(object sender, EventArgs e)
		{
			// Leaving goes to control key eo_dlists with the same ItemID and SpaceID.
			Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_dlists",
				"SpaceID=" + PanelSecurity.PackageId.ToString()));
		}
	}
}
