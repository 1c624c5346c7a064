/*
 * Shows the number of items in the general shopping cart (hosting plans plus add-ons) as a badge,
 * and sends the user to the subscriptions cart page when clicked. The cart data is read once, when
 * the control is constructed.
 */
using TalleRex.Portal.Ecommerce.Code;
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class ShoppingCartIcon : UserControl
    {
        private CartData CartData { get; } = CartData.Get(CartDataType.General);
        public string RedirectUrl { get; set; } = "#";

        protected void Page_Load(object sender, EventArgs e)
        {
            UpdateIconTitle();
            // The Context request value is passed on only when it is not empty.
            string redirectUrl = WebPortal.PortalControlBase.EditUrlStat("Ecommerce", "Ecommerce", "UserID", PanelSecurity.SelectedUserId.ToString(),
                "subscriptions_cart", null, string.IsNullOrEmpty(PanelRequest.Context) ? null : "Context=" + PanelRequest.Context);

            RedirectUrl = redirectUrl;
        }

        public void UpdateIconTitle()
        {
            int count = CartData.HostingPlan.Count + CartData.Addons.Count;
            // One hosting plan and two add-ons give a count of 3, so the badge shows "3"; a count
            // of 0 hides it.
            spanCartNumber.InnerText = $"{count}";
            spanCartNumber.Visible = count > 0;
        }

        public bool IsEmpty()
        {
            return CartData.HostingPlan.Count + CartData.Addons.Count == 0;
        }

        protected void btnCart_OnClick(object sender, EventArgs e)
        {
            // Page_Load runs before postback event handlers, so RedirectUrl already holds the cart
            // URL and not the "#" default.
            Response.Redirect(RedirectUrl);
        }
    }
}
