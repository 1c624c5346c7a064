namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class SubscriptionTab
    {
        protected global::System.Web.UI.WebControls.Repeater dlTabs;
    }
}
