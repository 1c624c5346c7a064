using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.WebPortal;

namespace TalleRex.Portal
{
    /// <summary>
    /// Default.aspx: resolves Default.aspx?pid=PAGE[&amp;mid=MODULE&amp;ctl=CONTROL] against the site structure
    /// (App_Data/Pages.config, ModulesDefinitions.config) and loads the controls into the page's skin. With mid,
    /// the one control (ctl, else the module's default control) fills ContentPane; without it, each module of the
    /// page shows its default control in its pane. Controls are ~/DesktopModules/SRC; the skin is the page's or
    /// the SiteSettings "PortalSkin" control, whose placeholders are named like the panes.
    /// </summary>
    public class DefaultPage : Page
    {
        public const string DesktopModulesFolder = "~/DesktopModules/";
        public const string ContentPaneId = "ContentPane";
        public const string SkinPlaceHolderId = "skinPlaceHolder";

        /// <summary>The address of this page that links start from (SiteSettings "DefaultPageURI", else ~/Default.aspx).</summary>
        public static string DEFAULT_PAGE => PortalUtils.DefaultPageUrl;

        public static string GetPageUrl(string pageId) => PortalUtils.NavigatePageURL(pageId);

        /// <summary>The shared resource "ModuleTitle.KEY", else the key.</summary>
        public static string GetLocalizedModuleTitle(string moduleKey)
        {
            return PortalUtils.GetSharedLocalizedString("TalleRex", "ModuleTitle." + moduleKey) ?? moduleKey;
        }

        protected PortalPage PortalPage { get; private set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            PortalPage = PortalConfiguration.Site.Pages[PortalUtils.GetCurrentPageId()];
            if (PortalPage == null || !PortalPage.Enabled)
            {
                EndWithStatus(404, "Page not found");
                return;
            }

            if (!IsAccessible(PortalPage))
            {
                if (!Request.IsAuthenticated)
                {
                    Response.Redirect(PortalUtils.LoginRedirectUrl + "&ReturnUrl=" + HttpUtility.UrlEncode(Request.RawUrl), true);
                    return;
                }
                EndWithStatus(403, "Access denied");
                return;
            }

            Title = PortalUtils.GetLocalizedPageName(PortalPage.Name);
            var host = FindControl(SkinPlaceHolderId) ?? (Control)Form ?? this;
            var skinSrc = PortalPage.SkinSrc ?? PortalConfiguration.SiteSettings["PortalSkin"];
            var skin = string.IsNullOrEmpty(skinSrc) ? null : LoadControl(skinSrc);
            if (skin != null) host.Controls.Add(skin);

            int mid;
            PageModule module;
            if (int.TryParse(Request.QueryString["mid"], out mid) && PortalConfiguration.Site.Modules.TryGetValue(mid, out module))
            {
                LoadModule(skin ?? host, ContentPaneId, module, PanelRequest.Ctl);
                return;
            }

            // A control key without mid (a link made on a page opened without one) belongs to the page's first
            // module whose definition holds that key.
            var ctl = PanelRequest.Ctl;
            if (!string.IsNullOrEmpty(ctl))
            {
                var owner = PortalPage.ContentPanes.Values.SelectMany(p => p.Modules).FirstOrDefault(m =>
                    PortalConfiguration.ModuleDefinitions.TryGetValue(m.ModuleDefinitionID, out var d) && d.Controls.ContainsKey(ctl));
                if (owner != null)
                {
                    LoadModule(skin ?? host, ContentPaneId, owner, ctl);
                    return;
                }
            }

            foreach (var pane in PortalPage.ContentPanes.Values)
                foreach (var paneModule in pane.Modules)
                    LoadModule(skin ?? host, pane.Id, paneModule, null);
        }

        /// <summary>Answers the request with the status alone (an exception thrown here would reach the client as a 500).</summary>
        private void EndWithStatus(int status, string description)
        {
            Response.Clear();
            Response.StatusCode = status;
            Response.StatusDescription = description;
            Response.Write(description);
            Response.End();
        }

        /// <summary>"*" (or "?") lets anyone in; else the signed-in user's role must be listed.</summary>
        public static bool IsAccessible(PortalPage page)
        {
            if (page.Roles.Count == 0 || page.Roles.Contains("*") || page.Roles.Contains("?"))
                return true;
            var user = PanelSecurity.LoggedUser;
            return user != null && page.Roles.Any(r => string.Equals(r, user.Role.ToString(), StringComparison.OrdinalIgnoreCase));
        }

        private void LoadModule(Control container, string paneId, PageModule module, string controlKey)
        {
            ModuleDefinition definition;
            if (!PortalConfiguration.ModuleDefinitions.TryGetValue(module.ModuleDefinitionID, out definition))
                return;
            ModuleControl control;
            if (string.IsNullOrEmpty(controlKey) || !definition.Controls.TryGetValue(controlKey, out control))
                control = definition.DefaultControl;
            if (control == null || string.IsNullOrEmpty(control.Src))
                return;

            var pane = container.FindControl(paneId);
            if (pane == null)
            {
                pane = new PlaceHolder { ID = paneId };
                container.Controls.Add(pane);
            }
            var loaded = LoadControl(DesktopModulesFolder + control.Src);
            loaded.ID = "module" + module.ModuleId;
            if (loaded is PortalControlBase portalControl)
                portalControl.ModuleID = module.ModuleId;
            pane.Controls.Add(loaded);
        }
    }
}
