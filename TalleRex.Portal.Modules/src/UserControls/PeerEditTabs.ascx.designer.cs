namespace TalleRex.Portal.UserControls
{
    public partial class PeerEditTabs
    {
        protected global::System.Web.UI.WebControls.Repeater dlTabs;
    }
}
