namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class CertificatesViewEditCertificate
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden isPrivateValue;
        protected global::TalleRex.Portal.UserControls.PageTitleControl certificatesPageTitle;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.Label lblDescription;
        protected global::System.Web.UI.WebControls.TextBox txtDescription;
        protected global::System.Web.UI.WebControls.Label lblSubject;
        protected global::System.Web.UI.WebControls.Label lblSubjectValue;
        protected global::System.Web.UI.WebControls.Label lblSubjectAlternativeNames;
        protected global::System.Web.UI.WebControls.Label lblSubjectAlternativeNamesValue;
        protected global::System.Web.UI.WebControls.Label lblCertificate;
        protected global::System.Web.UI.WebControls.FileUpload uploadCert;
        protected global::System.Web.UI.WebControls.LinkButton lbShowCertificate;
        protected global::System.Web.UI.WebControls.Label lblPassword;
        protected global::TalleRex.Portal.UserControls.PasswordControl txtPassword;
        protected global::System.Web.UI.WebControls.LinkButton lbShowPassword;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl peerAccessMainBlock;
        protected global::System.Web.UI.WebControls.Label lblCertificatePeersTag;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector peerAccessMain;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl usersTagBlock;
        protected global::System.Web.UI.WebControls.Label lblCertificateUsersTag;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector usersTag;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl locationsTagBlock;
        protected global::System.Web.UI.WebControls.Label lblCertificateLocationsTag;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector locationsTag;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl devicesTagBlock;
        protected global::System.Web.UI.WebControls.Label lblCertificateDevicesTag;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector devicesTag;
        protected global::System.Web.UI.WebControls.Label lblExpires;
        protected global::System.Web.UI.WebControls.Label lblExpiresValue;
        protected global::System.Web.UI.WebControls.Label lblCertificateIsPrivate;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkIsPrivate;
        protected global::System.Web.UI.WebControls.Label lblPeersWithAccess;
        protected AccessItemsEditor peerWithAccess1;
        protected ItemButtonPanel buttonPanel;
        protected global::System.Web.UI.WebControls.ValidationSummary valSummary;
    }
}
