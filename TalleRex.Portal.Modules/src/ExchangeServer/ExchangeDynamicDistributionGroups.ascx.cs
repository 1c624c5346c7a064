/*
 * Lists an organization's dynamic distribution groups with their quota, deletes groups from grid
 * row commands and opens the edit page to create one. Quota figures are loaded on the first
 * request and again after each successful delete, so the numbers follow removals made on the page.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeServer
{
    public class ExchangeDynamicDistributionGroups : TalleRexControlBase
	{
		/// <summary>
		/// One key serves the invalid-argument, failure, success and exception messages for delete.
		/// </summary>
		private const string DeleteDynamicDistributionGroupMessageKey = "EXCHANGE_DELETE_DYNAMIC_DISTRIBUTION_GROUP";

		protected EnableAsyncTasksSupport asyncTasks;
		protected SimpleMessageBox messageBox;
		protected CynedexDataTable dynamicDistributionListsDataTable;
		protected Localize Localize1;
		protected BootstrapDropDownList FilterColumn;
		protected SimpleButton btnCreateNewDynamicDistributionList;
		protected Localize locTotal;
		protected QuotaViewer groupsQuota;
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
            if (!IsPostBack)
            {
                BindStats();
            }
		}

		protected void dynamicDistributionListsDataTable_RowCommand(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			if (e.CommandName == "DeleteItem")
			{
				// A missing or unparsable row argument becomes Guid.Empty and is reported as an
				// error without calling the server.
				Guid group = Utils.ParseGuid(e.CommandArgument.ToString(), Guid.Empty);

				if (group == Guid.Empty)
				{
					messageBox.ShowErrorMessage(DeleteDynamicDistributionGroupMessageKey);
					return;
				}

				try
				{
					// A false return shows the plain error, and an exception shows the message
					// drawn from the server exception.
					if (ES.Services.ExchangeServer.RemoveDynamicDistributionGroup(PanelRequest.ItemID, group.ToString()))
					{
						BindStats();
						messageBox.ShowSuccessMessage(DeleteDynamicDistributionGroupMessageKey);
					}
					else
					{
						messageBox.ShowErrorMessage(DeleteDynamicDistributionGroupMessageKey);
					}
				}
				catch (Exception ex)
				{
					messageBox.ShowErrorMessageWithExtractingFromServerException(DeleteDynamicDistributionGroupMessageKey, ex);
				}
			}
		}

		protected void btnCreateNewDynamicDistributionList_Click(object sender, EventArgs e)
		{
			// The edit URL carries ItemID, the control key and SpaceID, so the edit page opens for
			// the same organization and package.
			Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "dynamic_distribution_lists_edit", "SpaceID=" + PanelSecurity.PackageId));
		}

		private void BindStats()
		{
			var stats = ES.Services.ExchangeServer.GetOrganizationStatisticsByOrganization(PanelRequest.ItemID);
			// Used and used-by-others split the total: with 7 created in all and 3 in this
			// organization, the used value is 3 and the others value is 4.
			groupsQuota.QuotaUsedValue = stats.CreatedDynamicDistributionListsCurrentOrganization;
			groupsQuota.QuotaUsedOthersValue = stats.CreatedDynamicDistributionLists - stats.CreatedDynamicDistributionListsCurrentOrganization;
			groupsQuota.QuotaValue = stats.AllocatedDynamicDistributionLists;
			// An allocation of -1 skips setting an available count; with 10 allocated and 7
			// created, 3 are shown as available.
			if (stats.AllocatedDynamicDistributionLists != -1)
			{
				groupsQuota.QuotaAvailable = stats.AllocatedDynamicDistributionLists - stats.CreatedDynamicDistributionLists;    
			}
		}
	}
}
