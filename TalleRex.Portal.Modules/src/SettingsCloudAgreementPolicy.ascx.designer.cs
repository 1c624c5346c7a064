namespace TalleRex.Portal
{
    public partial class SettingsCloudAgreementPolicy
    {
        protected global::TalleRex.Portal.CollapsiblePanel secPanelSettingsImages;

        protected global::System.Web.UI.WebControls.Panel PanelSettingsImages;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::System.Web.UI.WebControls.Label lblSendAcceptanceToAdmin;

        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkSendAcceptanceToAdmin;

        protected global::System.Web.UI.WebControls.Label lblLimitOfShow;

        protected global::System.Web.UI.WebControls.TextBox txtLimitOfShow;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequireMaxLength;

        protected global::System.Web.UI.WebControls.RangeValidator valRange;

        protected global::System.Web.UI.WebControls.Label lblLimitOfShowTime;

        protected global::System.Web.UI.WebControls.TextBox txtLimitOfShowTime;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;

        protected global::System.Web.UI.WebControls.RangeValidator RangeValidator1;

        protected global::System.Web.UI.WebControls.Label lblLogotype;

        protected global::System.Web.UI.WebControls.FileUpload uploadAgreement;

        protected global::TalleRex.Portal.SkinControls.SimpleButton uploadAgreementFake;

        protected global::System.Web.UI.WebControls.Label lblAgreementMessage;

        protected global::TalleRex.Portal.SkinControls.CynedexCKEditor ckAgreementMessage;

        protected global::System.Web.UI.WebControls.Label lblThankYouMessage;

        protected global::TalleRex.Portal.SkinControls.CynedexCKEditor ckThankYouMessage;
    }
}
