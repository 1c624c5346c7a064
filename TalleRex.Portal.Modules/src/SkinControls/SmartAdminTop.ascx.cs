/*
 * Renders the top bar. OnInit adds the SmartAdmin stylesheets to the page head. Page_Load sets the
 * logo and, on the first request, the user's picture. It also hides the right-hand area on
 * setup-flow pages. Exceptions in Page_Load are shown through messageBox.
 */
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal;
using System;
using System.Globalization;

namespace TalleRex.Portal.SkinControls
{
	public partial class SmartAdminTop : WebPortalControlBase
	{
		const string DEFAULT_USER_LOGO = "Icons/male.png";

		protected void Page_Load(object sender, EventArgs e)
		{
			try
			{
				Page.ClientScript.RegisterClientScriptInclude("SmartNotification", ResolveUrl("~/Scripts/notification/SmartNotification.min.js"));
				BindLogo();
				if (!IsPostBack)
				{
					BindUser();
				}

				// Request checks the query string and form, among other sources. Without a pid,
				// the site's DefaultPage setting is used, lowercased with the invariant culture to
				// match the keys of the page collection.
				var pid = Request["pid"];

				if (pid == null)
				{
					pid = PortalConfiguration.SiteSettings["DefaultPage"];
				}

				var page = PortalConfiguration.Site.Pages[pid.ToLower(CultureInfo.InvariantCulture)];
				// On the FirstSetup, FirstLoginWizard and RestoreEncryption pages, pullRight is
				// hidden.
				if (page.Name == "FirstSetup" || page.Name == "FirstLoginWizard" || page.Name == "RestoreEncryption")
				{
					pullRight.Visible = false;
				}
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("Unexpected error. Please try to log out and log in again.", ex);
			}
		}

		protected void AddLink(string href)
		{
			System.Web.UI.HtmlControls.HtmlLink link = new System.Web.UI.HtmlControls.HtmlLink();
			link.Attributes["rel"] = "stylesheet";
			link.Attributes["type"] = "text/css";
			link.Href = href;
			this.Page.Header.Controls.Add(link);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// The links are added only when the page has a server-side head, and their relative
			// hrefs resolve against the current request path.
			if (this.Page.Header != null)
			{
				AddLink("Content/css/smartadmin-production.min.css");
				AddLink("Content/css/smartadmin-production-plugins.min.css");
				AddLink("Content/css/smartadmin-skins.min.css");
			}
		}

		protected void lnkSignOut_Click(object sender, EventArgs e)
		{
			PortalUtils.UserSignOut();
			// Sign-out happens before the redirect, which ends the response.
			Response.Redirect(PortalUtils.LoginRedirectUrl);
		}

		private void BindUser()
		{
			var user = PanelSecurity.LoggedUser;
			if (user != null)
			{
				if (user.ThumbnailFileId.GetValueOrDefault(0) != 0)
				{
					imgUser.ImageUrl = string.Format("/Handlers/DownloadHandler.ashx?fileId={0}", user.ThumbnailFileId);
				}
				else
				{
					imgUser.ImageUrl = PortalUtils.GetThemedIcon(DEFAULT_USER_LOGO);
				}
			}
		}

		private void BindLogo()
		{
			try
			{
				var logo = ES.Services.Authentication.GetLogotypeImageData();
				// An empty result from the service falls back to the themed logo.png. An exception
				// leaves the markup's default image in place.
				imgLogo.Src = string.IsNullOrEmpty(logo) ? PortalUtils.GetThemedImage("logo.png") : logo;
			}
			catch (Exception)
			{
				//default image
			}

			// For authenticated users, a BrandingPolicy LogotypeImageData wins. Otherwise a
			// non-empty TalleRexPolicy LogoImageURL replaces whatever logo was set above.
			if (Page.User.Identity.IsAuthenticated)
			{
				var brandingPolicy = UsersHelper.GetCachedUserSettings(PanelSecurity.EffectiveUserId, "BrandingPolicy");
				var logotypeImageData = brandingPolicy["LogotypeImageData"];
				if (!string.IsNullOrEmpty(logotypeImageData))
				{
					imgLogo.Src = logotypeImageData;
				}
				else
				{
					var userSettings = UsersHelper.GetCachedUserSettings(PanelSecurity.EffectiveUserId, "TalleRexPolicy");

					var logoImageURL = userSettings?["LogoImageURL"];
					if (!string.IsNullOrEmpty(logoImageURL))
					{
						imgLogo.Src = logoImageURL;
					}
				}
			}
		}
	}
}
