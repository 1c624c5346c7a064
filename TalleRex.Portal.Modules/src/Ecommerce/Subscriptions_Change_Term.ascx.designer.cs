namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_Change_Term
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected CollapsiblePanel secGeneral;
        protected System.Web.UI.WebControls.Panel pnlGeneral;
        protected System.Web.UI.UpdatePanel updPanelChangeTerms;
        protected System.Web.UI.WebControls.Label lblCurrentTerm;
        protected System.Web.UI.WebControls.Label lblTermValue;
        protected System.Web.UI.WebControls.Label lblNewTerm;
        protected System.Web.UI.WebControls.DropDownList ddlTerm;
        protected System.Web.UI.WebControls.RequiredFieldValidator valRequiredTerm;
        protected System.Web.UI.HtmlControls.HtmlGenericControl rowPaymentProfile;
        protected System.Web.UI.WebControls.Label lblPaymentProfile;
        protected System.Web.UI.WebControls.DropDownList ddlPaymentProfile;
        protected System.Web.UI.HtmlControls.HtmlAnchor lnkPaymentProfileEdit;
        protected System.Web.UI.HtmlControls.HtmlAnchor lnkPaymentProfileCreate;
        protected System.Web.UI.WebControls.LinkButton lnkPaymentProfileRefresh;
        protected System.Web.UI.WebControls.Label lblOneTimePayment;
        protected System.Web.UI.WebControls.Label lblOneTimePaymentValue;
        protected System.Web.UI.WebControls.Label lblRecurringPayment;
        protected System.Web.UI.WebControls.Label lblRecurringPaymentValue;
        protected System.Web.UI.WebControls.Label lblNextBillingAt;
        protected System.Web.UI.WebControls.Label lblNextBillingAtValue;
        protected TalleRex.Portal.SkinControls.SimpleButton btnPurchase;
        protected TalleRex.Portal.SkinControls.SimpleButton btnCancel;
    }
}
