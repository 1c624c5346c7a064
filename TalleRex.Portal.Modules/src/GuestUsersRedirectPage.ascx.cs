/*
 * On first load, fills a placeholder div with the organization's own guest-user redirect page
 * setting. When the organization leaves that setting empty, the branding policy's
 * GuestsRedirectPage value is used instead.
 */
using System;
using System.Web.UI.HtmlControls;
using TalleRex.Extensions;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal
{
	public class GuestUsersRedirectPage : TalleRexModuleBase
	{
		protected HtmlGenericControl divPlaceHolder;

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				var cfg = ES.Services.OrganizationsNoSecure.GetOrganizationO365Settings(PanelRequest.ItemID);

				string guestsRedirectUrl = ES.Services.UsersNoSecure.GetUserSettings(1, "BrandingPolicy")["GuestsRedirectPage"];
				divPlaceHolder.InnerHtml = cfg.GuestUsersRedirectPage.IsNullOrEmpty() ? guestsRedirectUrl : cfg.GuestUsersRedirectPage;
			}
		}
	}
}
