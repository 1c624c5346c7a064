/*
 * Serves as the code-behind for the distribution-group list, which sends users to other pages and
 * deletes groups from the grid. The create and export buttons redirect to their actions, carrying
 * the current item ID and space (package) ID. A grid "DeleteItem" command deletes the group whose
 * identifier arrives in the command argument. The import control's finish event is turned into a
 * message in the shared message box.
 */
using System;
using TalleRex.Portal.ExchangeOnline.DistributionGroups.UserControls;
using TalleRex.Portal.Code.Helpers.Urls;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeOnline.DistributionGroups
{
	public partial class ExchangeOnlineDistributionGroups : TalleRexControlBase
	{
		protected void btnCreateList_Click(object sender, EventArgs e)
		{
			// ItemID is the key parameter here and SpaceID is an extra query pair; the export
			// handler below swaps these two roles.
			Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(),
				EoDistributionGroupsUrlHelper.ActionDistributionListCreate, "SpaceID=" + PanelSecurity.PackageId.ToString()));
		}

		protected void gvLists_RowCommand(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			var helper = new ExchangeOnlineHelper(this);

			// Commands with any other name are ignored, so the grid can raise other commands
			// without effect here.
			if (e.CommandName == "DeleteItem")
			{
				try
				{
					helper.DeleteDistributionGroup(PanelRequest.ItemID, e.CommandArgument.ToString());

					messageBox.ShowSuccessMessage("EO_DELETE_DISTRIBUTION_GROUP");
				}
				catch (Exception ex)
				{
					// Any delete failure is shown in the message box with details taken from the
					// server exception, and the page keeps running.
					messageBox.ShowErrorMessageWithExtractingFromServerException("EO_DELETE_DISTRIBUTION_GROUP", ex);
				}
			}
		}

		protected string GetEditUrl(string name)
		{
			return new EoDistributionGroupsUrlHelper(this)
				.GetGeneralSettingsUrl(name);
		}

		/// <summary>
		/// The hidden field gets the general-settings URL built with an empty group name.
		/// </summary>
		protected void EditUrlValue_Load(object sender, EventArgs e)
		{
			(sender as System.Web.UI.WebControls.HiddenField).Value =
			new EoDistributionGroupsUrlHelper(this)
				.GetGeneralSettingsUrl(string.Empty);
		}

		protected void btnDistributionListsImport_OnImportFinished(object sender, ExchangeOnline.UserControls.MessageEventArgs e)
		{
			// The previous message is cleared first, so a result type other than Error or Success
			// leaves the box empty.
			messageBox.HideMessage();

			if(e.Type == MessageBoxType.Error)
			{
				messageBox.ShowErrorMessage(e.Message);
				return;
			}

			if (e.Type == MessageBoxType.Success)
			{
				messageBox.ShowSuccessMessage(e.Message);
			}
		}

		protected void ExportToExcel_OnClick(object sender, EventArgs e)
		{
			Response.Redirect(EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
				EoDistributionGroupsUrlHelper.ActionDistributionListReport, "ItemID=" + PanelRequest.ItemID.ToString()));
		}
	}
}
