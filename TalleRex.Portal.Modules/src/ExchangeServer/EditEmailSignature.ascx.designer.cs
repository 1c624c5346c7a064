namespace TalleRex.Portal.ExchangeServer
{
    public partial class EditEmailSignature
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divContent;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divTitle;
        protected global::System.Web.UI.WebControls.Image Image;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.HiddenField hfEmailSignatureId;
        protected global::System.Web.UI.WebControls.Label lblSignatureName;
        protected global::System.Web.UI.WebControls.TextBox txtSignatureName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequireSignatureName;
        protected global::System.Web.UI.WebControls.Label lblHtmlBody;
        protected global::TalleRex.Portal.SkinControls.CynedexCKEditor txtHtmlBody;
        protected global::System.Web.UI.WebControls.Label lblTextBody;
        protected global::System.Web.UI.WebControls.TextBox txtTextBody;
        protected CollapsiblePanel colAvailableTemplates;
        protected global::System.Web.UI.WebControls.Panel panelAvailableTempaltes;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnSaveChanges;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancel;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDelete;
    }
}
