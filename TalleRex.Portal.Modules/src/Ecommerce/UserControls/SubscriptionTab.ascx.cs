/*
 * Builds the tab strip for a subscription page from the request's RecordId and ParentId. A nonzero
 * ParentId marks an add-on subscription: its general tab gets a different label, and it gets no
 * add-ons tab. The add-ons and transactions tabs appear only when RecordId is positive. CreateTab
 * builds each link, and when the host sets SelectedTab to the general tab, that tab's link leads
 * back to the list the page belongs to.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code.UserControls;



namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class SubscriptionTab : TalleRexControlBase
    {
        public string SelectedTab { get; set; }

        private int ParentId => PanelRequest.GetInt("ParentId");

        protected void Page_Load(object sender, EventArgs e)
        {
            BindTabs(); 
        }

        private void BindTabs()
        {
            var tabs = new List<Tab>
            {
                CreateTab("subscriptions_edit", ParentId == 0 ? "Tab.General" : "Tab.GeneralAddon")
            };
            if (IsEditMode)
            {
                
                if (ParentId == 0)
                {
                    tabs.Add(CreateTab("subscriptions_addons", "Tab.Addons"));
                }
                tabs.AddRange(new[]
                {
                    CreateTab("subscriptions_transactions", "Tab.Transactions"),
                });
            }
            dlTabs.DataSource = tabs;
            dlTabs.DataBind();
        }

        private Tab CreateTab(string id, string text)
        {
            // For an add-on, the selected general tab links to the parent's add-ons page, with
            // RecordId set to ParentId.
            if (ParentId != 0 && id == "subscriptions_edit" && SelectedTab == "subscriptions_edit")
            {
                return new Tab(id, GetLocalizedString(text), PortalUtils.NavigatePageURL("Ecommerce", "UserID",
                   PanelSecurity.SelectedUserId.ToString(), new[] { id, "moduleDefId=Ecommerce",
                    "ctl=subscriptions_addons", "RecordId=" + ParentId
                   }));

            }
            else if (ParentId == 0 && id == "subscriptions_edit" && SelectedTab == "subscriptions_edit")
            {
                return new Tab(id, GetLocalizedString(text), PortalUtils.NavigatePageURL("Ecommerce", "UserID",
                   PanelSecurity.SelectedUserId.ToString(), new[] { id, "moduleDefId=Ecommerce",
                    "ctl=subscriptions"
                   }));

            }
            // All other tabs keep the current RecordId and pass ParentId only when it is nonzero.
            return new Tab(id, GetLocalizedString(text), PortalUtils.NavigatePageURL("Ecommerce", "UserID",
               PanelSecurity.SelectedUserId.ToString(), new[] { id, "moduleDefId=Ecommerce",
                    "ctl=" + id, "RecordId=" + Request["RecordId"],
                    ParentId == 0 ? "" : "ParentId=" + (ParentId)
               }));
        }

        private bool IsEditMode => PanelRequest.GetInt("RecordId") > 0;
    }
}
