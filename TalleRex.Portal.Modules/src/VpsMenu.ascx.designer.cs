namespace TalleRex.Portal
{
    public partial class VpsMenu
    {
        protected global::System.Web.UI.WebControls.Localize locMenuTitle;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl vpsMenu;
        protected global::System.Web.UI.WebControls.Menu menu;
    }
}
