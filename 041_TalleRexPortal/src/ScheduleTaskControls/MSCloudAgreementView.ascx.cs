using System;

namespace TalleRex.Portal.ScheduleTaskControls
{
	public partial class MSCloudAgreementView : UserControls.ScheduleTaskView.EmptyView
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			string currentUrl = Request.Url.AbsoluteUri;
			txtPortalUrl.Text = currentUrl.Substring(0, currentUrl.IndexOf("default.aspx", StringComparison.OrdinalIgnoreCase) - 1) ?? "";
		}

		public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
		{
			base.SetParameters(parameters);
			SetParameter(txtPortalUrl, "WEB_PORTAL_URL");
		}

		public override ScheduleTaskParameterInfo[] GetParameters()
		{
			var portalUrl = GetParameter(txtPortalUrl, "WEB_PORTAL_URL");
			return new[] { portalUrl };
		}
	}
}
