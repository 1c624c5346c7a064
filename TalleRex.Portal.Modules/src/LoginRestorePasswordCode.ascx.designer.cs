namespace TalleRex.Portal
{
    public partial class LoginRestorePasswordCode
    {
        protected global::System.Web.UI.WebControls.TextBox txtCode;
        protected global::TalleRex.Portal.Recaptcha Recaptcha1;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator usernameValidator;
        protected global::System.Web.UI.WebControls.Button btnSend;
        protected global::System.Web.UI.WebControls.Button btnCancel;
        protected global::System.Web.UI.WebControls.Button btnResend;
    }
}
