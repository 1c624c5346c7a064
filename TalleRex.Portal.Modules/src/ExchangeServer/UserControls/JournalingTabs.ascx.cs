/*
 * Builds a tab strip with a single settings tab, whose link edits the current account under
 * control id jrules_settings and carries SpaceID and ItemID. The tabs are rebound on every load,
 * postbacks included.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code.UserControls;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
	public partial class JournalingTabs : TalleRexControlBase
	{
		public string SelectedTab { get; set; }

		protected void Page_Load(object sender, EventArgs e)
		{
			BindTabs();
		}

		private void BindTabs()
		{
			List<Tab> tabs = new List<Tab> { CreateTab("jrules_settings", "Tab.Settings") };
			dlTabs.DataSource = tabs;
			dlTabs.DataBind();
		}

		private Tab CreateTab(string id, string text)
		{
			return new Tab(id, GetLocalizedString(text), 
				HostModule.EditUrl("AccountID", PanelRequest.AccountID.ToString(), id,
					"SpaceID=" + PanelSecurity.PackageId.ToString(),
					"ItemID=" + PanelRequest.ItemID.ToString()));
		}
	}
}
