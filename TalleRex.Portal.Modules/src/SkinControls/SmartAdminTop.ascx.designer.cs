namespace TalleRex.Portal.SkinControls
{
	public partial class SmartAdminTop
	{
		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected global::System.Web.UI.HtmlControls.HtmlImage imgLogo;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl pullRight;
		protected global::TalleRex.Portal.NotificationSystem.NotificationControl notifications;
		protected global::System.Web.UI.WebControls.Image imgUser;
		protected global::System.Web.UI.WebControls.LinkButton lnkSignOut;
		protected global::System.Web.UI.WebControls.Localize locSignOut;
		protected global::TalleRex.Portal.BootstrapGlobalSearch globalSearch;
	}
}
