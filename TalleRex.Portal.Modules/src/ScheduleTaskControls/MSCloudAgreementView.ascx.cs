/*
 * Stores one parameter, WEB_PORTAL_URL, taken from a text box that Page_Load fills with the
 * portal's base address on every request.
 */
using System;

namespace TalleRex.Portal.ScheduleTaskControls
{
	public partial class MSCloudAgreementView : UserControls.ScheduleTaskView.EmptyView
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			string currentUrl = Request.Url.AbsoluteUri;
			int pageIndex = currentUrl.IndexOf("default.aspx", StringComparison.OrdinalIgnoreCase);
			// For a URL ending in /portal/Default.aspx the cut falls one character early, dropping
			// the slash to leave .../portal; otherwise the path without its query loses trailing
			// slashes.
			txtPortalUrl.Text = (pageIndex > 0 ? currentUrl.Substring(0, pageIndex - 1) : Request.Url.GetLeftPart(UriPartial.Path).TrimEnd('/')) ?? "";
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
