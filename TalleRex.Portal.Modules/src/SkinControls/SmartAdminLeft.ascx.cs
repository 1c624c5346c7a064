/*
 * Builds the left navigation panel. It registers a custom scrollbar script and replaces
 * Sys.WebForms.Menu with an empty function. It shows the logged-in user's name, account link and
 * picture on the first request, and rebinds topMenu on every request. Any exception is reported
 * through messageBox instead of breaking the page.
 */
using TalleRex.EnterpriseServer;
using System;
using System.Linq;

namespace TalleRex.Portal.SkinControls
{
	public partial class SmartAdminLeft : BootstrapTopMenuBase
	{
		const string DEFAULT_USER_LOGO = "Icons/male.png";

		protected void Page_Load(object sender, EventArgs e)
		{
			Page.ClientScript.RegisterClientScriptInclude("mCustomScrollbar", ResolveUrl("~/Scripts/jquery.mCustomScrollbar.concat.min.js"));
			Page.ClientScript.RegisterStartupScript(GetType(), "sys_web_menu_override", "<script type='text/javascript'>Sys.WebForms.Menu = function() {};</script>");

			try
			{
				if (!IsPostBack)
				{
					BindUser();
				}

				// BindMenu runs on postbacks as well, unlike BindUser.
				BindMenu(topMenu.Items);

				foreach (var item in this.topMenu.Items.OfType<System.Web.UI.WebControls.MenuItem>())
				{
					// ImageUrl holds icon CSS classes here. Top-level items without one get a
					// default cog icon, while child items are not visited.
					if (string.IsNullOrEmpty(item.ImageUrl))
						item.ImageUrl = "fa fa-lg fa-fw fa-cog";
				}
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("Unexpected error. Please try to log out and log in again.", ex);
			}
		}

		private void BindUser()
		{
			var user = PanelSecurity.LoggedUser;
			if (user != null)
			{
				editUserDetails.InnerText = PanelSecurity.LoggedUser.Username;
				lnkEditUserDetails.NavigateUrl = PortalUtils.GetLoggedUserAccountPageUrl();

				// A null or zero ThumbnailFileId falls back to the themed default icon, and any
				// other id is served through the download handler.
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
	}
}
