namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class GeneralTab
    {
        protected global::System.Web.UI.WebControls.Repeater dlTabs;
    }
}
