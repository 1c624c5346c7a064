namespace TalleRex.Portal.ExchangeServer
{
    public partial class EmailSignatureManagement
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divContent;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divTitle;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected CollapsiblePanel colSignatureSettings;
        protected global::System.Web.UI.WebControls.Panel panelSignatureSettings;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SignatureSettingsTable;
        protected global::System.Web.UI.WebControls.Label lblDefaultSignature;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlDefaultSignature;
        protected ItemButtonPanel buttonPanel;
        protected CollapsiblePanel colSignatures;
        protected global::System.Web.UI.WebControls.Panel panelSignatures;
        protected global::System.Web.UI.WebControls.Repeater rptSignatures;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAddSignature;
    }
}
