/*
 * Creates a distribution group from a display name, an email address and at least one manager.
 * After the page validates, it builds the create request and calls the helper. It then redirects
 * to the new group's general-settings page, naming the group by the email address it was created
 * with. Failures stay on the page as an error message.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code.Helpers.Urls;
using TalleRex.Providers;
using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;

namespace TalleRex.Portal.ExchangeOnline.DistributionGroups
{
	public partial class ExchangeOnlineDistributionListCreate : TalleRexModuleBase
    {
		#region events

		protected void btnCreate_Click(object sender, EventArgs e)
		{
			CreateDistributionList();
        }

		#endregion

		#region private methods

		private void CreateDistributionList()
		{
			if (!Page.IsValid)
				return;

			try
			{
				var dlist = new ExchangeOnlineCreateDistributionGroup();

				dlist.Name = this.txtDisplayName.Text;
				dlist.Email = email.Email;
				// Managers are sent as their primary email addresses rather than as account
				// objects.
				dlist.ManagedBy = eoManager.SelectedItems.Select(item => item.PrimaryEmailAddress).ToList();

				var helper = new ExchangeOnlineHelper(this);
				helper.CreateDistributionGroup(PanelRequest.ItemID, dlist);

				
				// The redirect uses dlist.Email as Name, so the settings page looks the group up
				// by its email address rather than its display name.
				Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(),
                    new EoDistributionGroupsUrlHelper(this).GeneralSettings, string.Format("SpaceID={0}", PanelSecurity.PackageId), "Name=" + dlist.Email));
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessageWithExtractingFromServerException("EXCHANGE_CREATE_DISTRIBUTION_LIST", ex);
			}
		}

		#endregion

		protected void valManager_ServerValidate(object source, ServerValidateEventArgs args)
		{
			// The page is invalid unless at least one manager is selected, so no group is created
			// without one.
			args.IsValid = eoManager.SelectedItems.Any();
		}
	}
}
