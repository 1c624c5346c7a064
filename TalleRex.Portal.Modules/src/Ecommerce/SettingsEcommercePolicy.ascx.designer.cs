namespace TalleRex.Portal.Ecommerce
{
	public partial class SettingsEcommercePolicy
	{
		protected global::TalleRex.Portal.UserControls.SimpleMessageBox wspMessageBox;

		protected CollapsiblePanel secSubscriptionsSettings;

		protected global::System.Web.UI.WebControls.Panel panelSubscriptionsSettings;

		protected global::System.Web.UI.WebControls.Label lblCancellationNote;

		protected global::System.Web.UI.WebControls.TextBox txtCancellationNote;

		protected global::System.Web.UI.WebControls.Label lblInvoiceMessage;

		protected global::System.Web.UI.WebControls.TextBox txtInvoiceMessage;

		protected global::System.Web.UI.WebControls.Label lblDefaultHostingPlan;

		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlDefaultHostingPlan;

		protected CollapsiblePanel secPanelSettings;

		protected global::System.Web.UI.WebControls.Panel PanelSettingsPanel;

		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkEnabled;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divEnvironment;

		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlEnvironment;

		protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredEnvirenment;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl tblSettings;

		protected global::System.Web.UI.WebControls.Label lblEnvironment;

		protected global::System.Web.UI.WebControls.Localize locApiLoginId;

		protected global::System.Web.UI.WebControls.TextBox txtApiLoginId;

		protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredApiLoginId;

		protected global::System.Web.UI.WebControls.Localize locApiTransactionKey;

		protected global::TalleRex.Portal.UserControls.PasswordControl txtApiTransactionKey;

		protected global::System.Web.UI.WebControls.RequiredFieldValidator reqApiUserName;

		protected global::System.Web.UI.WebControls.Panel pnlTestSettings;

		protected global::TalleRex.Portal.SkinControls.SimpleButton btnTestSettings;

		protected global::System.Web.UI.WebControls.Label lblSandboxEnvironment;

		protected global::System.Web.UI.WebControls.Localize locApiLoginIdTest;

		protected global::System.Web.UI.WebControls.TextBox txtApiLoginIdTest;

		protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;

		protected global::System.Web.UI.WebControls.Localize locApiTransactionKeyTest;

		protected global::TalleRex.Portal.UserControls.PasswordControl txtApiTransactionKeyTest;

		protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;

		protected global::System.Web.UI.WebControls.Panel pnlTestSettingsTest;

		protected global::TalleRex.Portal.SkinControls.SimpleButton btnTestSettingsTest;

		protected global::System.Web.UI.WebControls.Localize locNumberOfOverduePaymentDays;

		protected global::System.Web.UI.WebControls.TextBox txtNumberOfOverduePaymentDays;

		protected global::System.Web.UI.WebControls.RequiredFieldValidator reqNumberOfOverduePaymentDays;

		protected global::System.Web.UI.WebControls.RegularExpressionValidator regexNumberOfOverduePaymentDays;

		protected global::System.Web.UI.WebControls.Localize locNumberOfDaysExceedingCreditLimit;

		protected global::System.Web.UI.WebControls.TextBox txtNumberOfDaysExceedingCreditLimit;

		protected global::System.Web.UI.WebControls.RequiredFieldValidator ReqNumberOfDaysOverdueCreditLimit;

		protected global::System.Web.UI.WebControls.RegularExpressionValidator regexNumberOfDaysOverdueCreditLimit;

		protected global::System.Web.UI.WebControls.Localize locCreditCardEnabled;

		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkCreditCardEnabled;

		protected global::System.Web.UI.WebControls.Localize locBancAccountEnable;

		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkBancAccountEnable;

		protected CollapsiblePanel secPanelTaxJar;

		protected global::System.Web.UI.WebControls.Panel PanelTaxJarPanel;

		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkTaxJarEnabled;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl tblTaxJarSettings;

		protected global::System.Web.UI.WebControls.Localize locTaxJarApiToken;

		protected global::TalleRex.Portal.UserControls.PasswordControl txtTaxJarApiToken;

		protected global::System.Web.UI.WebControls.RequiredFieldValidator varRequiredTaxJarApiToken;

		protected global::TalleRex.Portal.ExchangeServer.UserControls.Locations.LocationAddress locationAddress;

		protected global::System.Web.UI.WebControls.Panel pnlTestTaxJarSettings;

		protected global::TalleRex.Portal.SkinControls.SimpleButton btnTestTaxJarSettings;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divNexusAddresses;

		protected global::System.Web.UI.UpdatePanel updPanelNexus;

		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

		protected global::System.Web.UI.WebControls.GridView gvItems;

		protected CollapsiblePanel secNexusAddress;

		protected global::System.Web.UI.WebControls.Panel pnlNexusAddress;

		protected global::TalleRex.Portal.ExchangeServer.UserControls.Locations.LocationAddress nexusAddress;

		protected global::TalleRex.Portal.SkinControls.SimpleButton btnAddNexusAddress;

		protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpdateNexusAddress;
	}
}
