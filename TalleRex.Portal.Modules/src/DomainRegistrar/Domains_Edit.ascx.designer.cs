namespace TalleRex.Portal.DomainRegistrar
{
	public partial class Domains_Edit
	{
		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnNameServersDialogIsShown;
		protected CollapsiblePanel secGeneral;
		protected global::System.Web.UI.WebControls.Panel pnlGeneral;
		protected global::System.Web.UI.WebControls.Label lblNameServers;
		protected global::System.Web.UI.WebControls.Label lblNameServersVal;
		protected global::System.Web.UI.WebControls.LinkButton btnEditNameServers;
		protected global::System.Web.UI.WebControls.Label lblAuthCode;
		protected global::System.Web.UI.WebControls.Label lblAuthCodeVal;
		protected global::System.Web.UI.WebControls.LinkButton btnShowAuthCode;
		protected global::System.Web.UI.WebControls.Localize locEditNameServers;
		protected global::TalleRex.Portal.UserControls.EditDomainsList nameServers;
		protected global::TalleRex.Portal.SkinControls.SimpleButton btnSaveNameServers;
		protected CollapsiblePanel secRegistrantContact;
		protected global::System.Web.UI.WebControls.Panel pnlRegistrantContact;
		protected global::TalleRex.Portal.DomainRegistrar.UserControls.Contact contactRegistrantContact;
		protected CollapsiblePanel secAdminContact;
		protected global::System.Web.UI.WebControls.Panel pnlAdminContact;
		protected global::TalleRex.Portal.DomainRegistrar.UserControls.Contact contactAdminContact;
		protected CollapsiblePanel secTechContact;
		protected global::System.Web.UI.WebControls.Panel pnlTechContact;
		protected global::TalleRex.Portal.DomainRegistrar.UserControls.Contact contactTech;
		protected CollapsiblePanel secBillingContact;
		protected global::System.Web.UI.WebControls.Panel pnlBillingContact;
		protected global::TalleRex.Portal.DomainRegistrar.UserControls.Contact contactBilling;
		protected ItemButtonPanel buttonPanel;
	}
}
