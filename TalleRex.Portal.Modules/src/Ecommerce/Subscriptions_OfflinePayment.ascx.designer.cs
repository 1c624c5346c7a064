namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_OfflinePayment
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Label lblCaption;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected CollapsiblePanel secGeneral;
        protected global::System.Web.UI.WebControls.Panel pnlGeneral;
        protected global::System.Web.UI.UpdatePanel updPanelPaymentTypes;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowPaymentProfile;
        protected global::System.Web.UI.WebControls.Label lblPaymentType;
        protected global::System.Web.UI.WebControls.DropDownList ddlPaymentProfile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowCheckNumber;
        protected global::System.Web.UI.WebControls.Label lblCheckNumber;
        protected global::System.Web.UI.WebControls.TextBox txtCheckNumber;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredCheckNumber;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowOfflineMode;
        protected global::System.Web.UI.WebControls.Label lblOfflineMode;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkOfflineMode;
        protected global::System.Web.UI.WebControls.Label lblAmount;
        protected global::System.Web.UI.WebControls.TextBox txtAmount;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredAmount;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator valRegexAmount;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowCommentPayment;
        protected global::System.Web.UI.WebControls.Label lblComment;
        protected global::System.Web.UI.WebControls.TextBox txtComment;
        protected global::System.Web.UI.WebControls.Label lblAttachment;
        protected global::TalleRex.Portal.UserControls.FileUpload fileAttachment;
        protected global::System.Web.UI.UpdatePanel updPanelInvoices;
        protected global::System.Web.UI.WebControls.GridView gvInvoiceItems;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancel;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnSave;
    }
}
