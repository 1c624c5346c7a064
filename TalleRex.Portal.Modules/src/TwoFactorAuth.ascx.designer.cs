namespace TalleRex.Portal
{
    public partial class TwoFactorAuth
    {
        protected CollapsiblePanel secTwoFactor;
        protected global::System.Web.UI.WebControls.Panel panTwoFactor;
        protected global::System.Web.UI.UpdatePanel updTwoFactor;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox MessageBox;
        protected global::System.Web.UI.WebControls.Label lblProvider;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlProviders;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnEnableToken;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDisableToken;
        protected global::System.Web.UI.WebControls.Literal litGoogleAuthImage;
        protected global::System.Web.UI.WebControls.HiddenField hdnUserId;
    }
}
