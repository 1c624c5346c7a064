namespace TalleRex.Portal.SkinControls
{
	public partial class SmartAdminLeft
	{
		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected global::System.Web.UI.WebControls.HyperLink lnkEditUserDetails;
		protected global::System.Web.UI.WebControls.Image imgUser;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl editUserDetails;
		protected global::TalleRex.Portal.SkinControls.Bootstrap.SmartAdminMenu topMenu;
	}
}
