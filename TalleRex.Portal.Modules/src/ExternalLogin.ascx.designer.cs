namespace TalleRex.Portal
{
    public partial class ExternalLogin
    {
        protected CollapsiblePanel secExternalLogin;
        protected global::System.Web.UI.WebControls.Panel pnlExternalLogin;
        protected global::System.Web.UI.UpdatePanel updExternalLogin;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox MessageBox;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowMicrosoft;
        protected global::System.Web.UI.WebControls.Label lblMicrosoft;
        protected global::System.Web.UI.WebControls.Label lblMicrosoftIdentity;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnMicrosoft;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowRequireExternalLogin;
        protected global::System.Web.UI.WebControls.Label lblReqExternalLogin;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkRequireExternalLogin;
    }
}
