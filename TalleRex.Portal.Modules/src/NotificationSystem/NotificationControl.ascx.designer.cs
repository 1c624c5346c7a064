namespace TalleRex.Portal.NotificationSystem
{
    public partial class NotificationControl
    {
        protected global::System.Web.UI.HtmlControls.HtmlAnchor NotificationIcon;
    }
}
