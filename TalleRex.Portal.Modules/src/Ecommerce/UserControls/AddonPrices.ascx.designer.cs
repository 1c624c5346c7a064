namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class AddonPrices
    {
        protected global::System.Web.UI.UpdatePanel updPanelAddonPrices;
        protected global::TalleRex.Portal.Ecommerce.UserControls.ProductSelectorField productSelectorField;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAdd;
        protected global::System.Web.UI.WebControls.GridView gvProducts;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDelete;
    }
}
