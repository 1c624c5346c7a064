namespace TalleRex.Portal.ExchangeServer.UserControls
{
	public partial class JournalingTabs
	{
		protected global::System.Web.UI.WebControls.Repeater dlTabs;
	}
}
