/*
 * Edits the email addresses of one distribution group, identified by the request's item ID and
 * group name. On the first request it shows the group's display name and fills the eoAddresses
 * grid from the helper. Later postbacks keep the grid's own state. Save writes every row currently
 * in the grid back through the helper, so adds, deletes and primary changes made in the grid are
 * what get stored.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeOnline.DistributionGroups.UserControls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools.Filters;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeOnline.DistributionGroups
{
	public partial class ExchangeOnlineDistributionGroupsEmailAddresses : ExchangeOnline.UserControls.Tools.EoDistributionGroupsModuleBase
	{
		#region private members

		private ExchangeOnlineHelper _helper;

		#endregion

		#region events

		protected void Page_Load(object sender, EventArgs e)
		{
			// The helper is created on every load, postbacks included, because Save uses it and
			// runs on a postback.
			_helper = new ExchangeOnlineHelper(this);

			if (!IsPostBack)
			{
				var dg = ES.Services.ExchangeOnline.GetDistributionGroup(PanelRequest.ItemID, PanelRequest.Name);

				litDisplayName.Text = dg.DisplayName;

				BindEmails();
			}
		}

		#endregion

		#region private methods

		private void BindEmails()
		{
			// The view filter is set before the items, so the grid applies it when they are bound.
			eoAddresses.SetViewFilter(new EoEmailAddressViewFilter());

			var items = _helper.GetDistributionGroupEmailAdresses(PanelRequest.ItemID, PanelRequest.Name);

			eoAddresses.SetItems(items);
		}

		protected override bool Save()
		{
			try
			{
				// SelectedState.All sends every row regardless of its checkbox, so the grid's full
				// contents replace the stored address list.
				_helper.SetDistributionGroupEmailAdresses(PanelRequest.ItemID, PanelRequest.Name, eoAddresses.GetItems(SelectedState.All));

				messageBox.ShowSuccessMessage("EO_SET_DISTRIBUTION_GROUP_EMAIL_ADDRESSES");

				return true;
			}
			catch (Exception ex)
			{
				// The returned false lets the caller know the save failed; the error is already
				// shown.
				messageBox.ShowErrorMessage("EO_SET_DISTRIBUTION_GROUP_EMAIL_ADDRESSES", ex);

				return false;
			}
		}

		#endregion
	}
}
