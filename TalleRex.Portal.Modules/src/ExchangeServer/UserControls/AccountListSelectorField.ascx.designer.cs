namespace TalleRex.Portal.ExchangeServer.UserControls
{
	public partial class AccountListSelectorField
	{
		protected global::System.Web.UI.UpdatePanel MainUpdatePanel;

		protected global::System.Web.UI.WebControls.ListBox ddlAccount;

		protected global::System.Web.UI.WebControls.RequiredFieldValidator reqValidator;
	}
}
