namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineMailboxTabs
    {
        protected global::System.Web.UI.WebControls.Repeater dlTabs;
    }
}
