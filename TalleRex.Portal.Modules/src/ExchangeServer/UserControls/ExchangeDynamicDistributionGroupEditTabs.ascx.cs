/*
 * Builds the tab strip for editing a dynamic distribution group. It creates six tabs in a fixed
 * order and binds them to a repeater; each tab links to an edit control of the host module.
 */
using TalleRex.Portal.Code.UserControls;
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public class ExchangeDynamicDistributionGroupEditTabs : TalleRexControlBase
    {
        protected Repeater dlTabs;

        public string SelectedTab { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            BindTabs();
        }

        private void BindTabs()
        {
            // The list order is the order the tabs are shown in.
            var tabs = new List<Tab>
            {
                CreateTab("dynamic_distribution_lists_edit", "Tab.General"),
                CreateTab("dynamic_distribution_lists_edit_delivery_management", "Tab.DeliveryManagement"),
                CreateTab("dynamic_distribution_lists_edit_message_approval", "Tab.MessageApproval"),
                CreateTab("dynamic_distribution_lists_edit_email_options", "Tab.EmailOptions"),
                CreateTab("dynamic_distribution_lists_edit_mailtip", "Tab.MailTip"),
                CreateTab("dynamic_distribution_lists_edit_group_delegation", "Tab.GroupDelegation")
            };

            dlTabs.DataSource = tabs;
            dlTabs.DataBind();
        }

        private Tab CreateTab(string id, string text)
        {
            // The id is both the tab key and the control key for EditUrl. The link carries the
            // item, space and group IDs, so every tab opens the same group.
            return new Tab(id, GetLocalizedString(text), HostModule.EditUrl(
                "ItemID", PanelRequest.ItemID.ToString(), id,
                "SpaceID=" + PanelSecurity.PackageId, "DynamicDistributionGroupId=" + PanelRequest.DynamicDistributionGroupId));
        }
    }
}
