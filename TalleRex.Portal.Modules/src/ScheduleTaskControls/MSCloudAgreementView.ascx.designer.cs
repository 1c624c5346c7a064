namespace TalleRex.Portal.ScheduleTaskControls
{
	public partial class MSCloudAgreementView
	{
		protected global::System.Web.UI.WebControls.Label lblPortalHost;
		protected global::System.Web.UI.WebControls.TextBox txtPortalUrl;
	}
}
