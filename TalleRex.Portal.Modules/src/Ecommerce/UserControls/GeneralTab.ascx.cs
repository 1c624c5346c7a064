/*
 * Builds the Ecommerce module's tab strip on every load, postbacks included. Subscriptions,
 * payment profiles and transactions are always present. A credit limit tab is added only when all
 * of the following hold: the hosting plan of package 1 has the credit limit quota with an
 * allocated value above 0, the effective user is an administrator or reseller, and the logged-in
 * user is either not a peer or passes CheckAccessForPeer. Every tab links to the Ecommerce page
 * for the selected user, with ctl set to the tab id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.UserControls;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class GeneralTab : TalleRexControlBase
    {
        public string SelectedTab { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            BindTabs();
        }

        private void BindTabs()
        {
            PackageInfo package = ES.Services.Packages.GetPackage(1);
            // The quota is found by name; if the plan lacks it, the result is null and no credit
            // limit tab is added.
            QuotaValueInfo creditLimitQuota = ES.Services.Packages.GetHostingPlanContext(package.PlanId).QuotasArray.FirstOrDefault(info => info.QuotaName == "Ec.SubscriptionsCreditLimitEnable");

            // create collection and add default tabs
            List<Tab> tabs = new List<Tab>
            {
                CreateTab("subscriptions", GetLocalizedString("Tab.Subscriptions")),
                CreateTab("payment_profiles", GetLocalizedString("Tab.PaymentProfiles")),
                CreateTab("transactions", GetLocalizedString("Tab.Transactions"))
            };
            var user = PanelSecurity.EffectiveUser;
            if (creditLimitQuota != null && creditLimitQuota.QuotaAllocatedValue > 0)
            {
                if (user.Role == UserRole.Administrator ||
                    user.Role == UserRole.Reseller)
                {
                    if (!PanelSecurity.LoggedUser.IsPeer || CheckAccessForPeer())
                    {
                        tabs.Add(CreateTab("credit_limit", GetLocalizedString("Tab.CreditLimit")));

                    }
                }
            }

            // bind tabs repeater
            dlTabs.DataSource = tabs;
            dlTabs.DataBind();
        }

        public bool CheckAccessForPeer()
        {
            var type = PeerRoleHelper.GetRoleAccess("Ecommerce", "credit_limit");
            // A peer is allowed when the credit limit access type for the Ecommerce module is
            // MainAndNotPeer or Any.
            return type == RoleAccessType.MainAndNotPeer || type == RoleAccessType.Any;
        }

        private Tab CreateTab(string id, string text)
        {
            // The tab id is passed to NavigatePageURL both on its own and as the ctl query value.
            return new Tab(id, text, TalleRex.Portal.PortalUtils.NavigatePageURL("Ecommerce", "UserID", PanelSecurity.SelectedUserId.ToString(),
                id, "moduleDefId=Ecommerce", "ctl=" + id));
        }
    }
}
