using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Security.Claims;
using System.Text;
using System.Web;
using System.Web.Compilation;
using System.Web.UI.WebControls;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.WebPortal;

namespace TalleRex.Portal
{
    /// <summary>
    /// The portal's shared helpers: links in the Default.aspx?pid=&amp;mid=&amp;ctl= scheme, themed images,
    /// localized strings, and the enterprise-server proxies set up with the signed-in user's credentials.
    /// </summary>
    public static partial class PortalUtils
    {
        public const string DefaultPage = "~/Default.aspx";

        /// <summary>The page links start from: the SiteSettings "DefaultPageURI" where the site sets one, else ~/Default.aspx.</summary>
        public static string DefaultPageUrl => PortalConfiguration.SiteSettings["DefaultPageURI"] ?? DefaultPage;
        public const string SharedResourcesFile = "TalleRex_Shared";
        public const string EnterpriseServerUrlSetting = "EnterpriseServerUrl";

        private static HttpRequest Request => HttpContext.Current?.Request;

        /// <summary>The enterprise server's base address: appSettings "EnterpriseServerUrl", else SiteSettings.</summary>
        public static string EnterpriseServerUrl
        {
            get
            {
                // Outside a hosted application (Mono's configuration then needs one) only SiteSettings hold it.
                var url = System.Web.Hosting.HostingEnvironment.IsHosted ? System.Configuration.ConfigurationManager.AppSettings[EnterpriseServerUrlSetting] : null;
                return string.IsNullOrEmpty(url) ? PortalConfiguration.SiteSettings[EnterpriseServerUrlSetting] : url;
            }
        }

        #region Proxies
        /// <summary>Points the proxy at the enterprise server and signs its calls as the signed-in user.</summary>
        public static void ConfigureEnterpriseServerProxy(TalleRex.Base.BaseProxy.Base.ServiceProxy proxy)
        {
            ConfigureEnterpriseServerProxy(proxy, true);
        }

        /// <summary>
        /// applyPolicy false leaves the credentials out (a call made before or during sign-in).
        /// </summary>
        public static void ConfigureEnterpriseServerProxy(TalleRex.Base.BaseProxy.Base.ServiceProxy proxy, bool applyPolicy)
        {
            proxy.EnviromentHelper = new ApiEnviromentHelper(EnterpriseServerUrl);
            if (!applyPolicy) return;
            var principal = HttpContext.Current?.User as ClaimsPrincipal;
            if (principal?.Identity != null && principal.Identity.IsAuthenticated)
            {
                proxy.Username = principal.Identity.Name;
                proxy.Password = TalleRex.WebPortal.Code.NetIdentity.AuthManager.GetPassword(principal.FindFirst("PasswordKey")?.Value) ?? principal.FindFirst("PasswordHash")?.Value;
            }
        }

        public static void ConfigureEnterpriseServerProxyWithoutAuthData(TalleRex.Base.BaseProxy.Base.ServiceProxy proxy)
        {
            ConfigureEnterpriseServerProxy(proxy, false);
        }
        #endregion

        #region Navigation
        public static string CurrentPageId => GetCurrentPageId();

        public static string CurrentCtl => Request?["ctl"];

        /// <summary>The pid of the request, else the site's DefaultPage.</summary>
        public static string GetCurrentPageId()
        {
            var pid = Request?["pid"];
            return string.IsNullOrEmpty(pid) ? PortalConfiguration.SiteSettings["DefaultPage"] : pid;
        }

        public static bool PageExists(string pageId)
        {
            return PortalConfiguration.Site.Pages[pageId] != null;
        }

        public static string NavigatePageURL(string pageId)
        {
            return BuildUrl(pageId, null, null, null);
        }

        /// <summary>~/Default.aspx?pid=PAGE&amp;KEY=VALUE&amp;extra... (an empty key leaves the pair out).</summary>
        public static string NavigatePageURL(string pageId, string keyName, string keyValue, params string[] additionalParams)
        {
            return BuildUrl(pageId, keyName, keyValue, additionalParams);
        }

        /// <summary>A control of the module placed from moduleDefinitionId on the page: pid, mid and ctl.</summary>
        public static string NavigateURL(string pageId, string moduleDefinitionId, string controlKey, params string[] additionalParams)
        {
            var mid = PortalConfiguration.Site.GetModuleId(moduleDefinitionId);
            var parameters = new List<string>();
            if (mid > 0) parameters.Add("mid=" + mid);
            if (!string.IsNullOrEmpty(controlKey)) parameters.Add("ctl=" + controlKey);
            if (additionalParams != null) parameters.AddRange(additionalParams);
            return BuildUrl(pageId, null, null, parameters.ToArray());
        }

        /// <summary>The current page with KEY=VALUE and the extra parameters (no module or control).</summary>
        public static string NavigateURL(string keyName, string keyValue, params string[] additionalParams)
        {
            return BuildUrl(GetCurrentPageId(), keyName, keyValue, additionalParams);
        }

        /// <summary>A control of the current page and module (pid, mid from the request).</summary>
        public static string EditUrl(string keyName, string keyValue, string controlKey, params string[] additionalParams)
        {
            var parameters = new List<string>();
            var mid = Request?["mid"];
            if (!string.IsNullOrEmpty(mid)) parameters.Add("mid=" + mid);
            if (!string.IsNullOrEmpty(controlKey)) parameters.Add("ctl=" + controlKey);
            if (additionalParams != null) parameters.AddRange(additionalParams);
            return BuildUrl(GetCurrentPageId(), keyName, keyValue, parameters.ToArray());
        }

        private static string BuildUrl(string pageId, string keyName, string keyValue, string[] additionalParams)
        {
            var url = new StringBuilder(DefaultPageUrl).Append("?pid=").Append(pageId);
            if (!string.IsNullOrEmpty(keyName) && keyValue != null)
                url.Append('&').Append(keyName).Append('=').Append(keyValue);
            if (additionalParams != null)
                foreach (var param in additionalParams.Where(p => !string.IsNullOrEmpty(p)))
                    url.Append('&').Append(param);
            return url.ToString();
        }

        public static string GetUserHomePageUrl(int userId)
        {
            return NavigatePageURL(PortalConfiguration.SiteSettings["UserHomePage"] ?? "Home", "UserID", userId.ToString());
        }

        public static string GetSpaceHomePageUrl(int spaceId)
        {
            return NavigatePageURL(PortalConfiguration.SiteSettings["SpaceHomePage"] ?? "SpaceHome", "SpaceID", spaceId.ToString());
        }

        public static string LoginRedirectUrl => NavigatePageURL(PortalConfiguration.SiteSettings["LoginPage"] ?? "Login");

        /// <summary>Only a path of this site ("/x", "~/x"), not "//host" or "/\host".</summary>
        public static bool IsLocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return false;
            if (url.StartsWith("~/")) return true;
            return url[0] == '/' && (url.Length == 1 || (url[1] != '/' && url[1] != '\\'));
        }
        #endregion

        #region Themes
        public static string CurrentTheme => PortalConfiguration.SiteSettings["Theme"] ?? "Default";

        public static string GetThemedImage(string imageUrl)
        {
            return "~/App_Themes/" + CurrentTheme + "/Images/" + imageUrl;
        }

        public static string GetThemedIcon(string iconUrl)
        {
            return "~/App_Themes/" + CurrentTheme + "/" + iconUrl;
        }
        #endregion

        #region Localization
        /// <summary>A string of App_GlobalResources/{resourceFile}.resx; null where it holds no such key.</summary>
        public static string GetSharedLocalizedString(string moduleName, string resourceKey)
        {
            return GetGlobalResource(SharedResourcesFile, resourceKey) ?? GetGlobalResource(moduleName, resourceKey);
        }

        /// <summary>
        /// The shared text of a result key the server answers with, looked up as "Error.KEY", "Warning.KEY" and
        /// "Success.KEY" in turn; the prefix found gives the message box type. Where none holds it, the key itself
        /// is the text, shown as an error.
        /// </summary>
        public static string GetSharedLocalizedString(string moduleName, string resourceKey, out TalleRex.WebPortal.Models.MessageBoxType messageType)
        {
            foreach (var type in new[] { TalleRex.WebPortal.Models.MessageBoxType.Error, TalleRex.WebPortal.Models.MessageBoxType.Warning, TalleRex.WebPortal.Models.MessageBoxType.Success })
            {
                var text = GetSharedLocalizedString(moduleName, type + "." + resourceKey);
                if (text != null)
                {
                    messageType = type;
                    return text;
                }
            }
            messageType = TalleRex.WebPortal.Models.MessageBoxType.Error;
            return resourceKey;
        }

        /// <summary>A string of the control's local resources (App_LocalResources/NAME.ascx.resx beside it).</summary>
        public static string GetLocalizedString(string virtualPath, string resourceKey)
        {
            try
            {
                return HttpContext.GetLocalResourceObject(VirtualPathUtility.ToAbsolute(virtualPath), resourceKey) as string;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string GetLocalizedPageName(string pageId)
        {
            return GetSharedLocalizedString("TalleRex", "PageName." + pageId) ?? pageId;
        }

        private static string GetGlobalResource(string classKey, string resourceKey)
        {
            try
            {
                return HttpContext.GetGlobalResourceObject(classKey, resourceKey) as string;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// "year-month": today in the current month, else the month's last day.
        /// </summary>
        public static DateTime GetWorkDate(string monthStr)
        {
            var parts = monthStr.Split('-');
            var year = int.Parse(parts[0]);
            var month = int.Parse(parts[1]);
            var now = DateTime.Today;
            var day = now.Year != year || now.Month != month ? DateTime.DaysInMonth(year, month) : now.Day;
            return new DateTime(year, month, day);
        }

        /// <summary>A file under a folder of the space, with the path separator the file manager uses.</summary>
        public static string BuildFilePath(string fileName, string folder)
        {
            return string.IsNullOrEmpty(folder) ? "\\" + fileName : "\\" + folder.Trim('\\') + "\\" + fileName;
        }
    }
}
