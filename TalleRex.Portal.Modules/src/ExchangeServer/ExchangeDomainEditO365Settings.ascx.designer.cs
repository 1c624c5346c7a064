namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeDomainEditO365Settings
    {
        protected global::TalleRex.Portal.EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.UserControls.JQueryLockScreenMessage lockScreenMessage;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::System.Web.UI.WebControls.Literal litDomainName;
        protected global::System.Web.UI.UpdatePanel updatePanel;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox wspMessageBox;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl o365Panel;
        protected global::System.Web.UI.WebControls.Localize O365Section;
        protected global::System.Web.UI.WebControls.Localize locMosDomainType;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlMosDomainTypes;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow verifyStatusBlock;
        protected global::System.Web.UI.WebControls.Localize locVerifyStatus;
        protected global::System.Web.UI.WebControls.Label lblVerifyStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl o365DomainVerification;
        protected global::System.Web.UI.WebControls.Localize loco365DomainVerification;
        protected global::System.Web.UI.WebControls.Localize locAddTxt;
        protected global::System.Web.UI.WebControls.Localize locNote;
        protected global::System.Web.UI.WebControls.Localize locTxtName;
        protected global::System.Web.UI.WebControls.Localize locTxtValue;
        protected global::System.Web.UI.WebControls.Localize locTtl;
        protected global::System.Web.UI.WebControls.Label lblTxtValue;
        protected global::System.Web.UI.WebControls.Label lblTtl;
        protected global::System.Web.UI.WebControls.Localize locCantAdd;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl o365DomainVerificationNotLoaded;
        protected global::System.Web.UI.WebControls.Localize Localize1;
        protected global::System.Web.UI.WebControls.Localize locDomainVerificationPleaseWait;
        protected global::System.Web.UI.Timer verifyTimer;
        protected global::System.Web.UI.WebControls.Button btnApplyO365Settings;
        protected global::System.Web.UI.WebControls.Button btnVerifyO365Domain;
        protected global::System.Web.UI.WebControls.Button btnDelete;
    }
}
