namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class Product
    {
        protected global::System.Web.UI.UpdatePanel updPanelProduct;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkEnabled;
        protected global::System.Web.UI.WebControls.Panel pnlProduct;
        protected global::System.Web.UI.WebControls.Label lblName;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredName;
        protected global::System.Web.UI.WebControls.Label lblDescription;
        protected global::TalleRex.Portal.SkinControls.CynedexCKEditor ckeDetails;
        protected global::System.Web.UI.WebControls.Label lblProductInfo;
        protected global::TalleRex.Portal.SkinControls.CynedexCKEditor ckeFeatures;
        protected global::System.Web.UI.WebControls.Label lblPopular;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chbPopular;
        protected global::System.Web.UI.WebControls.Label lblImageUrl;
        protected global::TalleRex.Portal.UserControls.ImageUpload imageUpload;
        protected global::TalleRex.Portal.SkinControls.SimpleButton imageUpload1;
        protected global::System.Web.UI.WebControls.Label lblCost;
        protected global::System.Web.UI.WebControls.TextBox txtCost;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator valRegexCost;
        protected global::System.Web.UI.WebControls.Label lblSetupFee;
        protected global::System.Web.UI.WebControls.TextBox txtSetupFee;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator valRegexSetupFee;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow rowDomainTransferFee;
        protected global::System.Web.UI.WebControls.Label lblDomainTransferFee;
        protected global::System.Web.UI.WebControls.TextBox txtDomainTransferFee;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator valRegexDomainTransferFee;
        protected global::System.Web.UI.WebControls.Label lblCategory;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlCategory;
        protected global::System.Web.UI.WebControls.Label lblTaxJarCategory;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlTaxJarCategory;
        protected global::System.Web.UI.WebControls.Label lblTaxJarCategorySetup;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlTaxJarCategorySetup;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow rowAddonPlans;
        protected global::System.Web.UI.WebControls.Label lblPlans;
        protected AddonPrices addonPrices;
        protected global::System.Web.UI.WebControls.Label lblPrices;
        protected global::System.Web.UI.WebControls.HiddenField hdnProductPrices;
        protected global::System.Web.UI.WebControls.HiddenField hdnProductPricesReadonly;
        protected global::System.Web.UI.WebControls.HiddenField hdnIsAddon;
        protected global::System.Web.UI.WebControls.HiddenField hdnSelectedPlans;
        protected global::System.Web.UI.WebControls.HiddenField hdnIsDomain;
    }
}
