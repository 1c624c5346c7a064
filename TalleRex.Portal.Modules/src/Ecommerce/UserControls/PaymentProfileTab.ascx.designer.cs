namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class PaymentProfileTab
    {
        protected global::System.Web.UI.WebControls.Repeater dlTabs;
    }
}
