namespace TalleRex.Portal.ExchangeServer.UserControls.Office365
{
	public partial class O365Licenses
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected global::TalleRex.Portal.UserControls.JQueryLockScreenMessage lockScreenMessage;
		protected global::System.Web.UI.UpdatePanel O365LicensesUpdatePanel;
		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected global::System.Web.UI.WebControls.Panel SyncAzureAD;
		protected global::System.Web.UI.WebControls.Label lblO365User;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkO365User;
		protected global::System.Web.UI.WebControls.Literal litRecreateO365User;
		protected global::System.Web.UI.WebControls.LinkButton lnkRecreateO365User;
		protected global::System.Web.UI.WebControls.Panel panelO365EnabledUser;
		protected global::System.Web.UI.WebControls.Label lblAzureObjectIdTitle;
		protected global::System.Web.UI.WebControls.Label lblAzureObjectId;
		protected global::System.Web.UI.WebControls.TextBox txtAzureObjectId;
		protected global::TalleRex.Portal.SkinControls.SimpleButton btnAttachAzureObjectId;
		protected global::System.Web.UI.HtmlControls.HtmlAnchor anchorAzurePortal;
		protected global::System.Web.UI.WebControls.Label lblLicenses;
		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlLiceneses;
		protected global::TalleRex.Portal.SkinControls.SimpleButton btnAddLicense;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAddons;
		protected global::System.Web.UI.WebControls.Label lblAddons;
		protected global::System.Web.UI.WebControls.DataList dlAddons;
		protected global::TalleRex.Portal.SkinControls.SimpleButton btnAddLicenseWithAddons;
		protected CollapsiblePanel colLicensesPanel;
		protected global::System.Web.UI.WebControls.Panel LicensesPanel;
		protected global::System.Web.UI.WebControls.Repeater repLicenses;
		protected global::System.Web.UI.WebControls.Panel SelectLicensePanelControl;
		protected global::System.Web.UI.WebControls.Localize headerMessage;
		protected global::System.Web.UI.WebControls.Label lblNewLicense;
		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddNewLicense;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected global::TalleRex.Portal.SkinControls.SimpleButton btnChange;
		protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancelNewLicenseControl;
		protected global::TalleRex.Portal.SkinControls.SimpleButton btnEnterFakeMessage;
		protected global::AjaxControlToolkit.ModalPopupExtender NewLicenseModalWindow;
	}
}
