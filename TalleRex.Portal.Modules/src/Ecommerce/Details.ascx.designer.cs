using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.Portal;
using TalleRex.Portal.SkinControls;

namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_Add_Details
    {
        protected CollapsiblePanel cpShoppingCart;
        protected Panel panelCart;
        protected HtmlGenericControl divCart;
        protected HtmlTableCell cellSpace;
        protected Label lblSpace;
        protected Label lblPrice;
        protected Label lblQuantity;
        protected Label lblSubtotal;
        protected Repeater repeaterCart;
        protected Label lblTotal;
        protected Label lblTotalValue;
        protected SimpleButton btnProceed;
        protected SimpleButton btnCancel;
        protected HtmlGenericControl div1;
        protected Label lblTerm;
        protected BootstrapDropDownList ddlTerm;
        protected RequiredFieldValidator valRequiredTerm;
        protected HtmlGenericControl divAddons;
        protected Repeater repeater1;
    }
}
