namespace TalleRex.Portal.UserControls
{
    public partial class O365PricesEditorControl
    {
        protected global::System.Web.UI.WebControls.Panel pnlButtons;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAdd;
        protected global::System.Web.UI.WebControls.GridView gvPrices;
        protected global::System.Web.UI.WebControls.Panel pnlEdit;
        protected global::System.Web.UI.WebControls.Label lblPrice;
        protected global::System.Web.UI.WebControls.Label lblCurrency;
        protected global::System.Web.UI.WebControls.TextBox txtCurrency;
        protected global::System.Web.UI.WebControls.Label lblListPrice;
        protected global::System.Web.UI.WebControls.TextBox txtListPrice;
        protected global::System.Web.UI.WebControls.Label lblErpPrice;
        protected global::System.Web.UI.WebControls.TextBox txtErpPrice;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnSave;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancel;
    }
}
