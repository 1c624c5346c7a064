namespace TalleRex.Portal.Ecommerce.UserControls.Payment
{
    public partial class CreditCard
    {
        protected global::System.Web.UI.WebControls.Label lblCardNumber;
        protected global::System.Web.UI.WebControls.TextBox txtCardNumber;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator valCardNumber;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredCardNumber;
        protected global::System.Web.UI.WebControls.Label lblCVV;
        protected global::System.Web.UI.WebControls.TextBox txtCVV;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator valCVV;
        protected global::System.Web.UI.WebControls.Label lblExpirationDate;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlExpirationDate_Month;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredExpirationDate_Month;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlExpirationDate_Year;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredExpirationDate_Year;
    }
}
