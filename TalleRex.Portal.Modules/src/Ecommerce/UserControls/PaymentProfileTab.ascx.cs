/*
 * Builds the tab strip of a payment profile page. The General tab is always present. A
 * Transactions tab is added only when RecordId is above 0 and IsLocalPaymentProfile is true.
 * Because tabs are built in Page_Load, the host must set IsLocalPaymentProfile before this control
 * loads.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code.UserControls;

namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class PaymentProfileTab : TalleRexControlBase
    {
        public string SelectedTab { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            BindTabs();
        }

        private void BindTabs()
        {
            // create collection and add general tab
            List<Tab> tabs = new List<Tab>
            {
                CreateTab("payment_profiles_edit", GetLocalizedString("Tab.General"))
            };

            // add transactions tab for an existing local payment profile
            if (IsEditMode && IsLocalPaymentProfile)
            {
                tabs.AddRange(new[]
                {
                    CreateTab("payment_profiles_transactions", GetLocalizedString("Tab.Transactions"))
                });
            }

            // bind tabs repeater
            dlTabs.DataSource = tabs;
            dlTabs.DataBind();
        }

        public bool IsLocalPaymentProfile { get; set; }

        private Tab CreateTab(string id, string text)
        {
            // The raw RecordId from the request is copied into each link, so switching tabs stays
            // on the same profile.
            return new Tab(id, text, TalleRex.Portal.PortalUtils.NavigatePageURL("Ecommerce", "UserID", PanelSecurity.SelectedUserId.ToString(),
                id, "moduleDefId=Ecommerce", "ctl=" + id, "RecordId=" + Request["RecordId"]));
        }

        private bool IsEditMode
        {
            // A RecordId above 0 means an existing profile is being edited.
            get { return (PanelRequest.GetInt("RecordId") > 0); }
        }
    }
}
