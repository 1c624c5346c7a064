/*
 * Builds the row of tabs for a mailbox's edit pages and binds it to a repeater on each load. Every
 * tab has a localized caption and an edit URL that carries the current ItemID, AccountID and
 * package id; mailbox tabs also carry the mailbox Name. Setting PreventLoadAndHide hides the whole
 * control and skips building the tabs.
 */
using System;
using System.Collections.Generic;
using TalleRex.Portal.Code.UserControls;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineMailboxTabs : TalleRexControlBase
    {

        public string SelectedTab { get; set; }

        /// <summary>
        /// Stored in ViewState so the choice lasts across postbacks; a value that was never set
        /// reads as false.
        /// </summary>
        public bool PreventLoadAndHide
        {
            get
            {
                object result = ViewState["ExchangeOnlineMailboxTabs_PreventLoadAndHide"];
                if (result == null)
                    return false;

                return (bool)result;
            }
            set
            {
                ViewState["ExchangeOnlineMailboxTabs_PreventLoadAndHide"] = value;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (this.PreventLoadAndHide)
            {
                this.Visible = false;
                return;
            }
            BindTabs();
        }

        private void BindTabs()
        {
            // Twelve mailbox tabs use the EO context. The last tab opens the general user edit
            // page in the User context and is floated right by its style.
            var tabs = new List<Tab>
            {
                CreateTab("eo_mailbox_edit_general", "Tab.General"),
                CreateTab("eo_mailbox_edit_features", "Tab.Settings"),
                CreateTab("eo_mailbox_rules", "Tab.Rules"),
                CreateTab("eo_mailbox_edit_organization", "Tab.Organization"),
                CreateTab("eo_mailbox_edit_emailaddresses", "Tab.EmailAddresses"),
                CreateTab("eo_mailbox_mailflow", "Tab.Mailflow"),
                CreateTab("eo_mailbox_edit_delegation", "Tab.Permissions"),
                CreateTab("eo_mailbox_outofoffice", "Tab.OutOfOffice"),
                CreateTab("eo_mailbox_edit_usage", "Tab.Usage"),
                CreateTab("eo_mailbox_edit_mailtip", "Tab.MailTip"),
                CreateTab("eo_mailbox_mobile", "Tab.Mobile"),
                CreateTab("eo_mailbox_edit_memberof", "Tab.MemberOf"),

                CreateTab("edit_user", "Tab.UserGeneral", "User", "float: right;")
            };

            dlTabs.DataSource = tabs;
            dlTabs.DataBind();
        }

        /// <summary>
        /// Mailbox tabs key the URL on ItemID and pass the space, the mailbox name, the account id
        /// and Context=EO as extra parameters.
        /// </summary>
        private Tab CreateTab(string id, string text)
        {
            return new Tab(
                id,
                GetLocalizedString(text),
                HostModule.EditUrl("ItemID", PanelRequest.ItemID.ToString(), id, "SpaceID=" + PanelSecurity.PackageId.ToString(), "Name=" + PanelRequest.Name.ToString(), "AccountId=" + PanelRequest.AccountID.ToString(), "Context=EO")
                );
        }

        /// <summary>
        /// Used for a tab outside the mailbox pages. The URL is keyed on AccountID instead, ItemID
        /// becomes an extra parameter, the context comes from the caller, and the style is set on
        /// the tab.
        /// </summary>
        private Tab CreateTab(string id, string text, string context , string style)
        {
            return new Tab(
                id,
                GetLocalizedString(text),
                HostModule.EditUrl("AccountID", PanelRequest.AccountID.ToString(), id, "SpaceID=" + PanelSecurity.PackageId.ToString(), "ItemID=" + PanelRequest.ItemID.ToString(), "Context=" + context)
            )
            {
                Style = style
            };
        }
    }
}
