namespace TalleRex.Portal
{
    public partial class SettingsMsExternalLogin
    {
        protected global::System.Web.UI.WebControls.Label lblMsAccountLoginEnabled;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkMsAccountLoginEnabled;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowMsAccountLoginClientId;
        protected global::System.Web.UI.WebControls.Label lblMsAccountLoginClientId;
        protected global::System.Web.UI.WebControls.TextBox txtMsAccountLoginClientId;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredMsAccountLoginClientId;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowMsAccountLoginPortalRedirectUri;
        protected global::System.Web.UI.WebControls.Label lblMsAccountLoginRedirectUri;
        protected global::System.Web.UI.WebControls.TextBox txtMsAccountLoginRedirectUri;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredMsAccountLoginRedirectUri;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowMsAccountLoginClientSecret;
        protected global::System.Web.UI.WebControls.Label lblMsAccountLoginClientSecret;
        protected global::TalleRex.Portal.UserControls.PasswordControl txtMsAccountLoginClientSecret;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredMsAccountLoginClientSecret;
    }
}
