namespace TalleRex.Portal.ExchangeServer.UserControls
{
	public partial class JournalingSelect
	{
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkEnableJournaling;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowJournaling;

		protected global::System.Web.UI.WebControls.Label locJournalingRule;

		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlJournalingRules;

		protected global::System.Web.UI.WebControls.Label Localize1;

		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlJournalingScope;
	}
}
