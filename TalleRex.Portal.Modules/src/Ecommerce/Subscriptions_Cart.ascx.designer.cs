namespace TalleRex.Portal.Ecommerce
{
	public partial class Subscriptions_Cart
	{
		protected global::TalleRex.Portal.Ecommerce.UserControls.ShoppingCartIcon ShoppingCartIcon;
		protected global::System.Web.UI.WebControls.HiddenField hdnOldQty;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCart;
		protected global::System.Web.UI.HtmlControls.HtmlTableCell cellSpace;
		protected global::System.Web.UI.WebControls.Label lblSpace;
		protected global::System.Web.UI.HtmlControls.HtmlTableCell thMinBillingDate;
		protected global::System.Web.UI.WebControls.Label lblMinBilableDate;
		protected global::System.Web.UI.WebControls.Label lblTerm;
		protected global::System.Web.UI.WebControls.Label lblSetupFee;
		protected global::System.Web.UI.WebControls.Label lblPrice;
		protected global::System.Web.UI.HtmlControls.HtmlTableCell cellOldQty;
		protected global::System.Web.UI.WebControls.Label lblOldQuantity;
		protected global::System.Web.UI.WebControls.Label lblQuantity;
		protected global::System.Web.UI.WebControls.Label lblSubtotal;
		protected global::System.Web.UI.HtmlControls.HtmlTableCell cellActions;
		protected global::System.Web.UI.WebControls.Repeater repeaterCart;
		protected global::System.Web.UI.WebControls.Label lblTotal;
		protected global::System.Web.UI.WebControls.Label lblTotalValue;
		protected global::TalleRex.Portal.SkinControls.SimpleButton btnContinueShopping;
		protected global::TalleRex.Portal.SkinControls.SimpleButton btnClearCart;
		protected global::TalleRex.Portal.SkinControls.SimpleButton btnProceed;
		protected global::TalleRex.Portal.SkinControls.SimpleButton btnPurchaseDomain;
	}
}
