namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_Reactivate
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Label lblCaption;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected CollapsiblePanel secGeneral;
        protected global::System.Web.UI.WebControls.Panel pnlGeneral;
        protected global::System.Web.UI.WebControls.Label lblCanceledAt;
        protected global::System.Web.UI.WebControls.Label lblCanceledAtValue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowNextBillingAt;
        protected global::System.Web.UI.WebControls.Label lblNextBillingAt;
        protected global::System.Web.UI.WebControls.TextBox txtNextBillingAt;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredNextBillingAt;
        protected global::System.Web.UI.WebControls.Label lblTerm;
        protected global::System.Web.UI.WebControls.DropDownList ddlTerm;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredTerm;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowQuantity;
        protected global::System.Web.UI.WebControls.Label lblQuantity;
        protected global::System.Web.UI.WebControls.TextBox txtQuantity;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredQuantity;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator valRegexQuantity;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowSurcharge;
        protected global::System.Web.UI.WebControls.Label lblSurcharge;
        protected global::System.Web.UI.WebControls.Label lblSurchargeValue;
        protected global::System.Web.UI.WebControls.Label lblPrice;
        protected global::System.Web.UI.WebControls.Label lblPriceValue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowPaymentProfile;
        protected global::System.Web.UI.WebControls.Label lblPaymentProfile;
        protected global::System.Web.UI.WebControls.DropDownList ddlPaymentProfile;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredPaymentProfile;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnSave;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancel;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl confilrmDialog;
        protected global::System.Web.UI.WebControls.Label lblConfirmSurcharge;
        protected global::System.Web.UI.WebControls.Label lblConfirmNextBillingAt;
        protected global::System.Web.UI.WebControls.Label lblConfirmTerm;
        protected global::System.Web.UI.WebControls.Label lblConfirmPrice;
    }
}
