namespace TalleRex.Portal
{
    public partial class Licensing
    {
        protected global::TalleRex.Portal.EnableAsyncTasksSupport asyncTasks;

        protected global::TalleRex.Portal.CollapsiblePanel secGetLicense;

        protected global::System.Web.UI.WebControls.Panel panGetLicense;

        protected global::System.Web.UI.WebControls.Localize locMachineSID;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnGetLicense;

        protected global::TalleRex.Portal.CollapsiblePanel secBuyLicense;

        protected global::System.Web.UI.WebControls.Panel panBuyLicense;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpdateLicense;

        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkAutoRenewLicense;

        protected global::System.Web.UI.WebControls.Localize locBuyMachineSID;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnBuyLicense;

        protected global::System.Web.UI.WebControls.Localize lblBuyLicense;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpgradeLicense;

        protected global::System.Web.UI.WebControls.Localize lblUpgradeLicense;

        protected global::System.Web.UI.WebControls.LinkButton lnkUpgradeLicense;

        protected global::TalleRex.Portal.CollapsiblePanel secUploadLicense;

        protected global::System.Web.UI.WebControls.Panel panUploadLicense;

        protected global::System.Web.UI.WebControls.FileUpload LicenseFileUpload;

        protected global::TalleRex.Portal.SkinControls.SimpleButton LicenseFileUpload_fake;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUploadLicense;

        protected global::TalleRex.Portal.CollapsiblePanel secLicenseQuotas;

        protected global::System.Web.UI.WebControls.Panel panLicenseQuotas;

        protected global::System.Web.UI.WebControls.Localize txtName;

        protected global::System.Web.UI.WebControls.Localize txtCountry;

        protected global::System.Web.UI.WebControls.Localize txtCompanyName;

        protected global::System.Web.UI.WebControls.Localize txtCity;

        protected global::System.Web.UI.WebControls.Localize txtLicenseType;

        protected global::System.Web.UI.WebControls.Localize txtState;

        protected global::System.Web.UI.WebControls.Localize txtCreatedDate;

        protected global::System.Web.UI.WebControls.Localize txtPhone;

        protected global::System.Web.UI.WebControls.Localize txtExpirationDate;

        protected global::System.Web.UI.WebControls.Localize txtFax;

        protected global::System.Web.UI.WebControls.Localize txtEmail;

        protected global::System.Web.UI.WebControls.Localize txtWebSite;

        protected global::System.Web.UI.WebControls.Localize txtAddress;

        protected global::System.Web.UI.WebControls.Repeater dlGroups;

        protected global::TalleRex.Portal.CollapsiblePanel secClearLicense;

        protected global::System.Web.UI.WebControls.Panel panClearLicense;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnClearLicense;
    }
}
