using System.Web;

namespace TalleRex.WebPortal
{
    /// <summary>
    /// The site map (web.config's siteMap provider) of the portal's pages (App_Data/Pages.config), which the top
    /// menu walks under its root: a node per page that is not hidden, keyed by the page's name, titled with its
    /// localized name, with its roles (also as viewRoles) and its sub-pages as child nodes; a page with content
    /// links to itself, one without (a menu of sub-pages) links nowhere.
    /// </summary>
    public class PortalSiteMapProvider : StaticSiteMapProvider
    {
        private readonly object _syncRoot = new object();
        private SiteMapNode _root;

        public override SiteMapNode BuildSiteMap()
        {
            lock (_syncRoot)
            {
                // Set before the nodes are added: adding a node asks the provider for its root again.
                if (_root != null) return _root;
                _root = new SiteMapNode(this, "", null, "");
                AddNode(_root);
                foreach (var page in PortalConfiguration.Site.RootPages)
                    AddPage(page, _root);
                return _root;
            }
        }

        private void AddPage(PortalPage page, SiteMapNode parent)
        {
            if (page.Hidden) return;
            var url = page.ContentPanes.Count > 0 ? TalleRex.Portal.PortalUtils.NavigatePageURL(page.Name) : null;
            // The page's roles are also the node's viewRoles, which the menu matches against the selected user's role.
            var attributes = page.Roles.Count == 0 || page.Roles.Contains("*") ? null
                : new System.Collections.Specialized.NameValueCollection { { "viewRoles", string.Join(",", page.Roles) } };
            var node = new SiteMapNode(this, page.Name, url, TalleRex.Portal.PortalUtils.GetLocalizedPageName(page.Name), null, page.Roles, attributes, null, null);
            AddNode(node, parent);
            foreach (var child in page.Pages)
                AddPage(child, node);
        }

        protected override SiteMapNode GetRootNodeCore()
        {
            return BuildSiteMap();
        }
    }
}
