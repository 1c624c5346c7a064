/*
 * Code-behind for the page listing the groups that a distribution group belongs to. On the first
 * request it loads the group's name and its current memberships into the Members list, which keeps
 * them as OriginalItems. Save compares the list's current items with OriginalItems by primary
 * email, ignoring case, and sends only the groups to add and the groups to remove. After a
 * successful save, the current items become the new OriginalItems, so the next save is compared
 * against what was just written.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using TalleRex.Portal.ExchangeOnline.DistributionGroups.UserControls;
using TalleRex.Portal.ExchangeOnline.UserControls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;

namespace TalleRex.Portal.ExchangeOnline
{
	public class EoDistributionListMemberOf : EoDistributionGroupsModuleBase
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected Image Image1;
		protected Localize locTitle;
		protected Literal litDisplayName;
		protected EoDistributionListTabs tabs;
		protected SimpleMessageBox messageBox;
		protected CollapsiblePanel secGroups;
		protected Panel GroupsPanel;
		protected UpdatePanel GeneralUpdatePanel;
		protected ExchangeOnlineAccountList Members;
		protected ItemButtonPanel buttonPanel;
		protected ValidationSummary ValidationSummary1;

		protected void Page_Load(object sender, EventArgs e)
		{
			// Binding only on the first request keeps the user's unsaved list changes across
			// postbacks.
			if (!IsPostBack)
				BindSettings();
		}

		private void BindSettings()
		{
			try
			{
				var dlist = ES.Services.ExchangeOnline.GetDistributionGroup(PanelRequest.ItemID, PanelRequest.Name);
				litDisplayName.Text = HttpUtility.HtmlEncode(dlist.DisplayName);

				// bind memberOf
				var dlistMemberOf = ES.Services.ExchangeOnline.GetDistributionGroupMemberOf(PanelRequest.ItemID, PanelRequest.Name);
				// Besides showing the items, the list keeps them as OriginalItems, which Save
				// compares against.
				Members.SetItems(dlistMemberOf);
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("EO_GET_DISTRIBUTION_GROUP_MEMBEROF", ex);
			}
		}

		protected override bool Save()
		{
			if (!Page.IsValid)
				return false;

			try
			{
				// GetItems runs once here, but the Select is deferred. Every enumeration below,
				// including the repeated All checks and the ToList at the end, builds fresh
				// ExchangeOnlineDistributionGroup objects carrying only Id, DisplayName and
				// PrimaryEmailAddress.
				var newItems = Members.GetItems(SelectedState.All)
                    .Select(x => new ExchangeOnlineDistributionGroup
                                    {
                                        Id = x.Id,
                                        DisplayName = x.DisplayName,
                                        PrimaryEmailAddress = x.PrimaryEmailAddress
                                    });

				// Cast is lazy and needs every stored item to be an
				// ExchangeOnlineDistributionGroup. A mismatch throws during the comparison below,
				// inside the try.
				var originalItems = Members.OriginalItems.Cast<ExchangeOnlineDistributionGroup>();

				// Example: original {a@x, b@x} and current {A@x, c@x} give GroupsToAdd [c@x] and
				// GroupsToRemove [b@x]. A@x matches a@x once both are lowercased, so it is neither
				// added nor removed. Every compared item needs a non-null PrimaryEmailAddress for
				// ToLowerInvariant to work.
				var memberOfUpdate = new ExchangeOnlineDistributionGroupMemberOfUpdate
				{
					GroupsToAdd = newItems.Where(x => originalItems.All(
                        z => z.PrimaryEmailAddress.ToLowerInvariant() != x.PrimaryEmailAddress.ToLowerInvariant())).ToList(),
					GroupsToRemove = originalItems.Where(x => newItems.All(
                        z => z.PrimaryEmailAddress.ToLowerInvariant() != x.PrimaryEmailAddress.ToLowerInvariant())).ToList()
				};

				ES.Services.ExchangeOnline.SetDistributionGroupMemberOf(PanelRequest.ItemID, PanelRequest.Name, memberOfUpdate);

				// Resetting the baseline only after a successful call keeps later saves from
				// sending the same additions and removals again. On failure the old baseline is
				// kept.
				Members.OriginalItems = newItems.ToList();
				messageBox.ShowSuccessMessage("EO_SET_DISTRIBUTION_GROUP_MEMBEROF");
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("EO_SET_DISTRIBUTION_GROUP_MEMBEROF", ex);
				return false;
			}
			return true;
		}
	}
}
