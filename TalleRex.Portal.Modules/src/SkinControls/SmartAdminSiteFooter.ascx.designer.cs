namespace TalleRex.Portal.SkinControls
{
	public partial class SmartAdminSiteFooter
	{
		protected global::System.Web.UI.WebControls.Localize locPoweredBy;
		protected global::System.Web.UI.WebControls.Localize locPoweredByLink;
		protected global::System.Web.UI.WebControls.Localize locVersion;
		protected global::TalleRex.Portal.ProductVersion wspVersion;
	}
}
