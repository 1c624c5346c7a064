/*
 * Binds and saves external login settings for two destinations, the portal and the WebDAV portal,
 * through two nested editor controls. Each editor gets a default redirect URL built from a base
 * address, with a fallback when that address is not an absolute URI. On save, portal values go
 * into the caller's settings object. WebDAV values go into a separate ExternalLogin_Webdav
 * settings object that is saved here directly, and both objects are passed to the authentication
 * manager.
 */
using System;
using System.Web.UI;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.Extensions;

namespace TalleRex.Portal
{
    public partial class SettingsExternalLogin : TalleRexControlBase, IUserSettingsEditorControl
    {
        public void BindSettings(UserSettings settings)
        {
            if (!Uri.TryCreate(Request.Url.GetLeftPart(UriPartial.Authority), UriKind.Absolute, out Uri uriAbsolute))
            {
                uriAbsolute = new Uri("http://localhost:9001");
            }

            ModuleTitleName("SettingsExternalLogin");

            // Configure Portal mapping settings
            msExternalLoginPortal.DefaultRedirectUrl = new Uri(uriAbsolute, "ExternalLogin.ashx").ToString();
            msExternalLoginPortal.BindSettings(settings);


            // Configure Webdav mapping settings
            var webdavSettings = ES.Services.System.GetSystemSettings("WebdavPortalSettings");
            if (!Uri.TryCreate(webdavSettings["WebdavPortalUrl"].IsNullOrEmptyThen("https://localhost"), UriKind.Absolute, out Uri webdavPortalForUi))
            {
                webdavPortalForUi = new Uri("https://localhost");
            }

            // Standard relative resolution: a base path without a trailing slash loses its last
            // segment, so a WebDAV portal under a subfolder keeps that folder only when its URL
            // ends with a slash.
            string redirectUrl = new Uri(webdavPortalForUi, "Account/ExternalLogin").ToString();

            msExternalLoginWebDav.DefaultRedirectUrl = redirectUrl;
            msExternalLoginWebDav.BindSettings(ES.Services.Authentication.GetExternalLoginSettings(ExternalLoginDest.WebDav));
        }

        public void SaveSettings(UserSettings settings)
        {
           // Update Portal settings
            msExternalLoginPortal.SaveSettings(settings);

            // Update Authentication Manager 
            ExternalLoginAuthManager.ConfigureExternalLoginSettings(ExternalLoginDest.Portal, settings);

            // Update and save Webdav settings
            UserSettings webdavSettings = new UserSettings()
            {
                SettingsName = "ExternalLogin_Webdav",
                UserId = PanelSecurity.SelectedUserId
            };

            msExternalLoginWebDav.SaveSettings(webdavSettings);

            // Update Authentication Manager 
            ExternalLoginAuthManager.ConfigureExternalLoginSettings(ExternalLoginDest.WebDav, webdavSettings);

            ES.Services.Users.UpdateUserSettings(webdavSettings);
        }
    }
}
