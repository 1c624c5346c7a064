/*
 * Code-behind for a distribution group's mail flow page. On the first request it loads the group's
 * mail flow settings into an EoMailFlow control and then loads the group itself for the header
 * name. Save requires both the page validators and the control's Validate to pass, copies the
 * control's values into a new ExchangeOnlineDistributionGroupMailFlow, and writes it for the same
 * PanelRequest.ItemID and PanelRequest.Name. Errors are shown in messageBox, and a failed save
 * returns false.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using TalleRex.Portal.ExchangeOnline.DistributionGroups.UserControls;
using TalleRex.Portal.ExchangeOnline.UserControls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Portal.ExchangeOnline
{
	public class EoDistributionGroupMailFlow : EoDistributionGroupsModuleBase 
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected Image Image1;
		protected Localize locTitle;
		protected Literal litDisplayName;
		protected EoDistributionListTabs tabs;
		protected SimpleMessageBox messageBox;
		protected EoMailFlow eoMailFlow;
		protected ItemButtonPanel buttonPanel;

		protected void Page_Load(object sender, EventArgs e)
		{
			// Binds only on the first request, so posted edits in the control survive postbacks.
			if (!Page.IsPostBack)
				BindSettigns();
		}

        private void BindSettigns()
        {
			try
			{
				// Mail flow is fetched before the group. If this call throws, the header name is
				// never set.
				var mailFlow = ES.Services.ExchangeOnline.GetDistributionGroupMailFlow(PanelRequest.ItemID, PanelRequest.Name);
				eoMailFlow.RequireSenderAuthenticationEnabled = mailFlow.RequireSenderAuthenticationEnabled;
				eoMailFlow.AcceptAccounts = mailFlow.AcceptAccounts;
				eoMailFlow.RejectAccounts = mailFlow.RejectAccounts;

				var dlist = ES.Services.ExchangeOnline.GetDistributionGroup(PanelRequest.ItemID, PanelRequest.Name);
                litDisplayName.Text = HttpUtility.HtmlEncode(dlist.DisplayName);
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("EXCHANGE_GET_DLIST_MAILFLOW", ex);
			}
		}

		protected override bool Save() 
        {
			// Short-circuits: the control's Validate runs only when page validation has passed.
			if (!Page.IsValid || !eoMailFlow.Validate())
				return false;

			try
			{
				// ToList copies the control's account sequences into new lists for the service
				// object.
				var dListMailFlow = new ExchangeOnlineDistributionGroupMailFlow
				{
					RequireSenderAuthenticationEnabled = eoMailFlow.RequireSenderAuthenticationEnabled,
					AcceptAccounts = eoMailFlow.AcceptAccounts.ToList(),
					RejectAccounts = eoMailFlow.RejectAccounts.ToList()
				};

				ES.Services.ExchangeOnline.SetDistributionGroupMailFlow(PanelRequest.ItemID, PanelRequest.Name, dListMailFlow);

				messageBox.ShowSuccessMessage("EXCHANGE_UPDATE_DLIST_MAILFLOW");
				// True is returned only when SetDistributionGroupMailFlow did not throw.
				return true;
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("EXCHANGE_UPDATE_DLIST_MAILFLOW", ex);
				return false;
			}
		}
	}
}
