namespace TalleRex.Portal
{
    public partial class LoginRestorePasswordType
    {
        protected global::System.Web.UI.WebControls.RadioButton radSms;
        protected global::System.Web.UI.WebControls.RadioButton radEmail;
        protected global::System.Web.UI.WebControls.Button btnSend;
        protected global::System.Web.UI.WebControls.Button btnCancel;
    }
}
