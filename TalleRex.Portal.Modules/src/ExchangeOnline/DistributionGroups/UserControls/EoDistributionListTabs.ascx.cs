/*
 * Renders the tab strip for a distribution group's edit pages. Each tab links to a control key,
 * with the group name as the key parameter and the space and item IDs as extra query pairs. The
 * tabs are rebuilt and bound to the repeater on every load.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code.Helpers.Urls;

namespace TalleRex.Portal.ExchangeOnline.DistributionGroups.UserControls
{
	public partial class EoDistributionListTabs : TalleRexControlBase
	{
		private string selectedTab;

		public string SelectedTab
		{
			get { return selectedTab; }
			set { selectedTab = value; }
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			BindTabs();
		}

		private void BindTabs()
		{
			// The list order is the display order; the first argument is both the tab ID and the
			// control key used in its URL.
			var dlView = new List<Code.UserControls.Tab>
							{
							    CreateTab("eo_dlists_general_settings", "Tab.Settings"),
                                CreateTab("eo_dlist_addresses", "Tab.Addresses"),
								CreateTab("eo_dlist_mailflow", "Tab.Mailflow"),
								CreateTab("eo_dlist_permissions", "Tab.Permissions"),
								CreateTab("eo_dlist_memberof", "Tab.MemberOf")
							};

			dlTabs.DataSource = dlView;
			dlTabs.DataBind();
		}

		private Code.UserControls.Tab CreateTab(string id, string text)
		{
			// The label is looked up in localized resources, and the link is built through the
			// hosting module's EditUrl.
			return new Code.UserControls.Tab(id, this.GetLocalizedString(text), HostModule.EditUrl("Name", PanelRequest.Name.ToString(), id,
				"SpaceID=" + PanelSecurity.PackageId.ToString(),
				"ItemID=" + PanelRequest.ItemID.ToString()));
		}
	}
}
