namespace TalleRex.Portal
{
    public partial class TwoFactorLogin
    {
        protected global::System.Web.UI.WebControls.Panel Panel;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl trTwoFactorAuth;
        protected global::System.Web.UI.WebControls.TextBox txtTwoFactorAuth;
        protected global::TalleRex.Portal.Recaptcha Recaptcha1;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator codeValidator;
        protected global::System.Web.UI.WebControls.Button cmdVerifycode;
        protected global::System.Web.UI.WebControls.Button btnCancel;
        protected global::System.Web.UI.WebControls.Button btnResend;
    }
}
