using System.Web.UI.WebControls;
using System.Xml;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;

namespace TalleRex.Portal
{
    /// <summary>
    /// The space menus of the top menu (module definitions "SpaceMenu", "BelnetiaMenu": MenuItem nodes), as
    /// UserAccountMenu binds the account menu: one item per node whose page exists, that the space's resource group
    /// (the node's resourceGroup, as the space icons name it) enables and the user's role may reach, linked to the
    /// page with the space as SpaceID; a node's own MenuItem nodes become its children. The top menu's items are
    /// handed in beside them; no node adds to them.
    /// </summary>
    public static class SpaceMenu
    {
        public static void BindMenu(MenuItemCollection items, XmlNodeList nodes, PackageContext cntx, int packageId, MenuItemCollection topMenuItems)
        {
            foreach (XmlNode node in nodes)
            {
                string pageId = node.Attributes?["pageID"]?.Value;
                if (pageId == null || !PortalUtils.PageExists(pageId))
                    continue;

                string resourceGroup = node.Attributes["resourceGroup"]?.Value;
                if (!string.IsNullOrEmpty(resourceGroup) && (cntx == null || !cntx.Groups.ContainsKey(resourceGroup)))
                    continue;

                if (PeerRoleHelper.GetRoleAccess(pageId, "") == RoleAccessType.None)
                    continue;

                var item = new MenuItem(node.Attributes["title"]?.Value ?? PortalUtils.GetLocalizedPageName(pageId))
                {
                    NavigateUrl = PortalUtils.NavigatePageURL(pageId, "SpaceID", packageId.ToString()),
                    Selected = PortalUtils.CurrentPageId == pageId
                };
                items.Add(item);
                BindMenu(item.ChildItems, node.SelectNodes("MenuItem"), cntx, packageId, topMenuItems);
            }
        }
    }
}
