namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_Add_Summary
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.Wizard wizard;
        protected global::System.Web.UI.WebControls.WizardStep stepBillingAddress;
        protected CollapsiblePanel secBillingAddress;
        protected global::System.Web.UI.WebControls.Panel pnlBillingAddress;
        protected global::TalleRex.Portal.ExchangeServer.UserControls.Locations.LocationAddress locationAddress;
        protected global::System.Web.UI.WebControls.Label lblBillingEmail;
        protected global::TalleRex.Portal.UserControls.EmailControl txtBillingEmail;
        protected global::System.Web.UI.WebControls.WizardStep stepSummary;
        protected CollapsiblePanel secGeneral;
        protected global::System.Web.UI.WebControls.Panel pnlGeneral;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowPaymentProfile;
        protected global::System.Web.UI.WebControls.Label lblPaymentProfile;
        protected global::System.Web.UI.WebControls.DropDownList ddlPaymentProfile;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor lnkPaymentProfileEdit;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor lnkPaymentProfileCreate;
        protected global::System.Web.UI.WebControls.LinkButton lnkPaymentProfileRefresh;
        protected global::System.Web.UI.WebControls.Label lblOneTimePayment;
        protected global::System.Web.UI.WebControls.Label lblOneTimePaymentValue;
        protected global::System.Web.UI.WebControls.Label lblNextBillingAt;
        protected global::System.Web.UI.WebControls.Label lblNextBillingAtValue;
        protected global::System.Web.UI.WebControls.TextBox txtNextBillingAt;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredNextBillingAt;
        protected global::System.Web.UI.WebControls.Label lblRecurringPayment;
        protected global::System.Web.UI.WebControls.Label lblRecurringPaymentValue;
        protected global::System.Web.UI.WebControls.Label lblConfirmationEmail;
        protected global::System.Web.UI.WebControls.Label lblConfirmationEmailValue;
        protected global::System.Web.UI.WebControls.Label lblTotal;
        protected global::System.Web.UI.WebControls.Label lblTotalPriceValue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCart;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell cellSpace;
        protected global::System.Web.UI.WebControls.Label lblSpace;
        protected global::System.Web.UI.WebControls.Label lblTerm;
        protected global::System.Web.UI.WebControls.Label lblCurCh;
        protected global::System.Web.UI.WebControls.Label lblPrice;
        protected global::System.Web.UI.WebControls.Label lblQuantity;
        protected global::System.Web.UI.WebControls.Label NextBilling;
        protected global::System.Web.UI.WebControls.Label lblSubtotal;
        protected global::System.Web.UI.WebControls.Repeater repeaterCart;
    }
}
