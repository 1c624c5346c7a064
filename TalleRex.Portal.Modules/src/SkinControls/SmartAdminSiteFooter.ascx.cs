/*
 * Fills the footer's "powered by" text from the BrandingPolicy settings during PreRender.
 * ShowVersion, which can only be set, shows or hides the version label and the version control
 * together.
 */
using TalleRex.EnterpriseServer;
using System;
using System.Web;

namespace TalleRex.Portal.SkinControls
{
	public partial class SmartAdminSiteFooter : System.Web.UI.UserControl
	{
		private string txtPoweredBy;

		public bool ShowVersion
		{
			set
			{
				locVersion.Visible = wspVersion.Visible = value;
			}
		}

		protected void Page_PreRender(object sender, EventArgs e)
		{
			BindPoweredBy();

			if (!string.IsNullOrEmpty(txtPoweredBy))
			{
				locPoweredByLink.Text = txtPoweredBy;
			}
		}

		private void BindPoweredBy()
		{
			UserSettings settings = null;
			try
			{
				// Authenticated users get their cached BrandingPolicy settings, and everyone else
				// gets the anonymous policy. If that call throws, the anonymous policy is tried,
				// and if it throws too, settings stay null.
				settings = Page.User.Identity.IsAuthenticated
					? UsersHelper.GetCachedUserSettings(PanelSecurity.EffectiveUserId, "BrandingPolicy")
					: ES.Services.Authentication.GetBrandingPolicy();
			}
			catch
			{
				//getting anonymous settings
				try
				{
					settings = ES.Services.Authentication.GetBrandingPolicy();
				}
				catch
				{
				}
			}

			// With no settings or an empty PoweredBy, txtPoweredBy stays null and the markup's
			// default text is kept. The link is attribute-encoded and the text is HTML-encoded
			// before they are joined.
			if (settings != null && !string.IsNullOrEmpty(settings["PoweredBy"]))
			{
				if (!string.IsNullOrEmpty(settings["PoweredByLink"]))
				{
					txtPoweredBy = "<a target=\"_blank\" href=\"" + HttpUtility.HtmlAttributeEncode(settings["PoweredByLink"]) + "\">" + HttpUtility.HtmlEncode(settings["PoweredBy"]) + "</a>";
				}
				else
				{
					txtPoweredBy = HttpUtility.HtmlEncode(settings["PoweredBy"]);
				}
			}
		}

	}
}
