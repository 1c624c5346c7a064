namespace TalleRex.Portal.Ecommerce
{
    public partial class PaymentProfiles_OfflinePayment
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Label lblCaption;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected CollapsiblePanel secGeneral;
        protected global::System.Web.UI.WebControls.Panel pnlGeneral;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow rowPaymentProfile;
        protected global::System.Web.UI.WebControls.Label lblPaymentProfile;
        protected global::System.Web.UI.WebControls.DropDownList ddlPaymentProfile;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow rowNextBillingAt;
        protected global::System.Web.UI.WebControls.Label lblAmount;
        protected global::System.Web.UI.WebControls.TextBox txtAmount;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredAmount;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator valRegexAmount;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow Tr1;
        protected global::System.Web.UI.WebControls.Label lblComment;
        protected global::System.Web.UI.WebControls.TextBox txtComment;
        protected global::System.Web.UI.WebControls.Label lblAttachment;
        protected global::TalleRex.Portal.UserControls.FileUpload fileAttachment;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.Button btnCancel;
    }
}
