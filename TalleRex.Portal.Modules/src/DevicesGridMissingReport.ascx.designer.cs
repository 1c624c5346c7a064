namespace TalleRex.Portal
{
    public partial class DevicesGridMissingReport
    {
        protected global::System.Web.UI.WebControls.Label lblMail;

        protected global::System.Web.UI.WebControls.TextBox txtMail;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredEmailValidator;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnSendNow;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageText;
    }
}
