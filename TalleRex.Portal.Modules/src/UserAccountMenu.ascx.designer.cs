namespace TalleRex.Portal
{
    public partial class UserAccountMenu
    {
        protected global::System.Web.UI.WebControls.Localize locMenuTitle;
        protected global::System.Web.UI.WebControls.Menu menu;
    }
}
