namespace TalleRex.Portal.Ecommerce.UserControls
{
	public partial class ProductSelectorField
	{
		protected global::System.Web.UI.UpdatePanel updPanelProductSelector;

		protected global::System.Web.UI.WebControls.ListBox ddlProduct;

		protected global::System.Web.UI.WebControls.RequiredFieldValidator reqValidator;
	}
}
