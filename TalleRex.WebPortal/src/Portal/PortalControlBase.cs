using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using TalleRex.Portal;

namespace TalleRex.WebPortal
{
    /// <summary>
    /// Base of the portal's user controls: links to other controls of the same page and module (EditUrl),
    /// to other pages (NavigateURL, NavigatePageURL), themed images and localized strings. Helpers create it
    /// bare (outside a page) to build links with it.
    /// </summary>
    public class PortalControlBase : UserControl
    {
        public const string ReturnUrlParameter = "ReturnUrl";

        private int? _moduleId;

        /// <summary>The module instance the control belongs to: set by the page that loads it, else mid of the request.</summary>
        public virtual int ModuleID
        {
            get
            {
                if (_moduleId.HasValue) return _moduleId.Value;
                int mid;
                return int.TryParse(HttpContext.Current?.Request.QueryString["mid"], out mid) ? mid : 0;
            }
            set { _moduleId = value; }
        }

        public int GetModuleId() => ModuleID;

        /// <summary>The module instance (a host hands its own to the editors it places); it sets ModuleID too.</summary>
        public PageModule Module
        {
            get
            {
                PageModule module;
                return PortalConfiguration.Site.Modules.TryGetValue(ModuleID, out module) ? module : null;
            }
            set
            {
                if (value != null) _moduleId = value.ModuleId;
            }
        }

        public string EditUrl(string controlKey)
        {
            return PortalUtils.EditUrl(null, null, controlKey);
        }

        public string EditUrl(string controlKey, params string[] additionalParams)
        {
            return PortalUtils.EditUrl(null, null, controlKey, additionalParams);
        }

        public string EditUrl(string keyName, string keyValue, string controlKey)
        {
            return PortalUtils.EditUrl(keyName, keyValue, controlKey);
        }

        public string EditUrl(string keyName, string keyValue, string controlKey, params string[] additionalParams)
        {
            return PortalUtils.EditUrl(keyName, keyValue, controlKey, additionalParams);
        }

        /// <summary>
        /// A control of a module on another page; moduleId is the module's id, or the id of its definition (the
        /// first module placed from it).
        /// </summary>
        public static string EditUrlStat(string pageId, string moduleId, string keyName, string keyValue, string controlKey, params string[] additionalParams)
        {
            int mid;
            if (!int.TryParse(moduleId, out mid))
                mid = PortalConfiguration.Site.GetModuleId(moduleId);
            return EditUrlStat(pageId, mid, keyName, keyValue, controlKey, additionalParams);
        }

        /// <summary>The same with a numeric key value (PlanID, AddressID, ...).</summary>
        public static string EditUrlStat(string pageId, string moduleId, string keyName, int keyValue, string controlKey, params string[] additionalParams)
        {
            return EditUrlStat(pageId, moduleId, keyName, keyValue.ToString(), controlKey, additionalParams);
        }

        public static string EditUrlStat(string pageId, int moduleId, string keyName, string keyValue, string controlKey, params string[] additionalParams)
        {
            var parameters = new[]
            {
                moduleId > 0 ? "mid=" + moduleId : null,
                string.IsNullOrEmpty(controlKey) ? null : "ctl=" + controlKey
            };
            return PortalUtils.NavigatePageURL(pageId, keyName, keyValue, parameters.Concat(additionalParams ?? new string[0]).ToArray());
        }

        public string NavigateURL() => PortalUtils.NavigatePageURL(PortalUtils.GetCurrentPageId());

        public string NavigateURL(string keyName, string keyValue, params string[] additionalParams)
        {
            return PortalUtils.NavigatePageURL(PortalUtils.GetCurrentPageId(), keyName, keyValue, additionalParams);
        }

        public string NavigatePageURL(string pageId, string keyName, string keyValue, params string[] additionalParams)
        {
            return PortalUtils.NavigatePageURL(pageId, keyName, keyValue, additionalParams);
        }

        public string GetThemedImage(string imageUrl) => PortalUtils.GetThemedImage(imageUrl);

        public string GetThemedIcon(string iconUrl) => PortalUtils.GetThemedIcon(iconUrl);

        /// <summary>A string of the control's own resources (App_LocalResources), else null.</summary>
        public virtual string GetLocalizedString(string resourceKey)
        {
            if (!string.IsNullOrEmpty(AppRelativeVirtualPath))
            {
                try
                {
                    var value = GetLocalResourceObject(resourceKey) as string;
                    if (value != null) return value;
                }
                catch (Exception)
                {
                    // a control without local resources
                }
            }
            return null;
        }

        public string GetSharedLocalizedString(string resourceKey)
        {
            return PortalUtils.GetSharedLocalizedString("TalleRex", resourceKey);
        }

        /// <summary>The ReturnUrl of the request, when it points into this site.</summary>
        public string ReturnUrl
        {
            get
            {
                var url = Request[ReturnUrlParameter];
                return PortalUtils.IsLocalUrl(url) ? url : null;
            }
        }

        /// <summary>To ReturnUrl, else to the page of the module (its default control).</summary>
        public void RedirectBack()
        {
            var spaceId = Request["SpaceID"];
            Response.Redirect(ReturnUrl ?? NavigateURL(string.IsNullOrEmpty(spaceId) ? null : "SpaceID", spaceId, ModuleID > 0 ? "mid=" + ModuleID : null));
        }

        public void RedirectToBrowsePage() => RedirectBack();
    }
}
