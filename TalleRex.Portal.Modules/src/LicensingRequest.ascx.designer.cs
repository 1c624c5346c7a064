namespace TalleRex.Portal
{
	public partial class LicensingRequest
	{
		protected global::TalleRex.Portal.EnableAsyncTasksSupport asyncTasks;

		protected global::TalleRex.Portal.CollapsiblePanel secGetLicense;

		protected global::System.Web.UI.WebControls.Panel panGetLicense;

		protected global::System.Web.UI.WebControls.TextBox txtName;

		protected global::System.Web.UI.WebControls.TextBox txtCompanyName;

		protected global::System.Web.UI.WebControls.TextBox txtEmail;

		protected global::System.Web.UI.WebControls.TextBox txtAddress;

		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlCountry;

		protected global::System.Web.UI.WebControls.TextBox txtCity;

		protected global::System.Web.UI.WebControls.TextBox txtState;

		protected global::System.Web.UI.WebControls.TextBox txtPhone;

		protected global::System.Web.UI.WebControls.TextBox txtFax;

		protected global::System.Web.UI.WebControls.TextBox txtWebSite;

		protected global::System.Web.UI.WebControls.Localize lblMachineSID;

		protected global::System.Web.UI.WebControls.Button btnGetFreeLicense;

		protected global::System.Web.UI.WebControls.HyperLink hlFreeLicenseLimit;

		protected global::System.Web.UI.WebControls.Button btnGetPremiumLicense;

		protected global::System.Web.UI.WebControls.HyperLink hlPremiumLicenseLimit;

		protected global::System.Web.UI.WebControls.Button Button1;
	}
}
