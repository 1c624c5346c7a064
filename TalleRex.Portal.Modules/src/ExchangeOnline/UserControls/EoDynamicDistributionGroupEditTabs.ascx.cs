/*
 * Renders the six tabs for a dynamic distribution group's edit pages and rebuilds them on every
 * load. Each link uses the item ID as the key parameter and carries the space ID and
 * DynamicDistributionGroupId. SelectedTab is stored but not read by the code here.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.ExchangeOnline.UserControls
{
	public partial class EoDynamicDistributionGroupEditTabs : TalleRexControlBase
	{
		public string SelectedTab { get; set; }

		protected void Page_Load(object sender, EventArgs e)
		{
			BindTabs();
		}

		private void BindTabs()
		{
			// The list order is the display order; each first argument is both the tab ID and the
			// control key in its URL.
			var dlView = new List<Code.UserControls.Tab>
							{
                                CreateTab("eo_dynamic_distribution_lists_edit", "Tab.General"),
								CreateTab("eo_dynamic_distribution_lists_edit_delivery_management", "Tab.DeliveryManagement"),
								CreateTab("eo_dynamic_distribution_lists_edit_message_approval", "Tab.MessageApproval"),
								CreateTab("eo_dynamic_distribution_lists_edit_email_options", "Tab.EmailOptions"),
								CreateTab("eo_dynamic_distribution_lists_edit_mailtip", "Tab.MailTip"),
								CreateTab("eo_dynamic_distribution_lists_edit_group_delegation", "Tab.GroupDelegation")
							};

			dlTabs.DataSource = dlView;
			dlTabs.DataBind();
		}

		private Code.UserControls.Tab CreateTab(string id, string text)
		{
			// Unlike the regular group tabs, which are keyed by Name, these links identify the
			// group by DynamicDistributionGroupId and use ItemID as the key parameter.
			return new Code.UserControls.Tab(id, GetLocalizedString(text), HostModule.EditUrl("ItemID", PanelRequest.ItemID.ToString(), id,
				"SpaceID=" + PanelSecurity.PackageId.ToString(),
				"DynamicDistributionGroupId=" + PanelRequest.DynamicDistributionGroupId.ToString()));
		}
	}
}
