/*
 * Builds the user account navigation menu from XML menu definitions. Page_Load adds a root item
 * titled from a localized resource and passes its child collection to BindMenu along with the
 * "UserMenu" nodes. BindMenu visits each node and drops it when its page doesn't exist or its
 * required service or boolean policy check fails. It then reads the title, URL, target, role and
 * parameter attributes. A single flag, allowAccountMenuShow, is then set by role lists, role
 * access, package quotas and per-page user settings. Nodes that end with the flag true become
 * MenuItems, and their nested MenuItems/MenuItem nodes are bound recursively in the same way.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using TalleRex.Portal.Models;

namespace TalleRex.Portal
{
    public partial class UserAccountMenu : TalleRexModuleBase
    {

        protected void Page_Load(System.Object sender, System.EventArgs e)
        {
            MenuItem root = new MenuItem(locMenuTitle.Text);
            // The root acts only as a heading; the real entries are added beneath it.
            root.Selectable = false;

            menu.Items.Add(root);

            BindMenu(root.ChildItems, PortalUtils.GetModuleMenuItems("UserMenu"));
        }

        /// <summary>
        /// This method is static so it can recurse into submenus without an instance. It reads the
        /// current request's state from PanelSecurity, PortalUtils and Utils.
        /// </summary>
        public static void BindMenu(MenuItemCollection items, XmlNodeList nodes)
        {
            // start looping the nodes
            foreach (XmlNode node in nodes)
            {
                // is it available ?
                string pageId = null;
                // A node without pageID leaves pageId null, and PortalUtils.PageExists(null)
                // decides whether it survives. If it does, the service and policy checks below are
                // skipped for it.
                if (node.Attributes["pageID"] != null)
                    pageId = node.Attributes["pageID"].Value;

                if (PortalUtils.PageExists(pageId))
                {
                    // is it visible ?
                    if (pageId != null)
                    {
                        // check required service
                        if (node.Attributes["requiredService"] != null &&
                            !CheckRequiredService(node.Attributes["requiredService"].Value))
                            continue;

                        // check required policy
                        if (node.Attributes["requiredBoolPolicy"] != null)
                        {
                            // The attribute is expected as "PolicyName/PropertyName"; for example
                            // "A/B" checks property B of policy A. A value with no slash gives one
                            // element, so the policy check is skipped and the node is kept.
                            string[] policyParams = node.Attributes["requiredBoolPolicy"].Value.Split('/');
                            if (policyParams.Length > 1 &&
                                !CheckRequiredPolicy(policyParams[0], policyParams[1]))
                                continue;
                        }
                    }


                    // get title
                    string title = null;
                    // Each missing optional attribute leaves its variable null, and later code
                    // treats it as empty.
                    if (node.Attributes["title"] != null)
                        title = node.Attributes["title"].Value;

                    // get url
                    string url = null;
                    if (node.Attributes["url"] != null)
                        url = node.Attributes["url"].Value;

                    // get titlePageID
                    string titlePageId = null;
                    if (node.Attributes["titlePageID"] != null)
                        titlePageId = node.Attributes["titlePageID"].Value;

                    // target
                    string target = null;
                    if (node.Attributes["target"] != null)
                        target = node.Attributes["target"].Value;

                    // roles
                    string roles = null;
                    if (node.Attributes["roles"] != null)
                        roles = node.Attributes["roles"].Value;

                    // selected user role
                    string selectedRoles = null;
                    if (node.Attributes["selectedUserContext"] != null)
                        selectedRoles = node.Attributes["selectedUserContext"].Value;

                    // get parameters
                    XmlNodeList mparams = node.SelectNodes("Parameters/Add");
                    List<string> param = new List<string>();
                    foreach (XmlNode pnode in mparams)
                    {
                        param.Add(pnode.Attributes["name"].Value + "=" + pnode.Attributes["value"].Value);
                    }

                    // The flag starts true, and the checks below run in order. The role checks can
                    // only clear it, but the Documentation page blocks assign it outright from
                    // user settings.
                    bool allowAccountMenuShow = true;
                    // check user role
                    {
                        if (!string.IsNullOrEmpty(selectedRoles))
                        {
                            allowAccountMenuShow = false;

                            // selectedUserContext is a comma list matched case-insensitively
                            // against the selected user's role. "Admin,Reseller" matches a
                            // Reseller, but "Admin, Reseller" does not, because the leading space
                            // is kept.
                            string[] rolesArrayNegative = selectedRoles.Split(',');
                            string cRole = PanelSecurity.SelectedUser.Role.ToString();
                            // loop roles
                            foreach (string role in rolesArrayNegative)
                            {
                                if (string.Compare(cRole, role, true) == 0)
                                {
                                    allowAccountMenuShow = true;
                                    break;
                                }
                            }
                        }

                        // check user role
                        if (!string.IsNullOrEmpty(roles) & allowAccountMenuShow)
                        {
                            allowAccountMenuShow = false;

                            string[] rolesArray = roles.Split(',');

                            string currentRole = PanelSecurity.LoggedUser.Role.ToString();

                            // loop roles
                            foreach (string role in rolesArray)
                            {
                                if (string.Compare(currentRole, role, true) == 0)
                                {
                                    allowAccountMenuShow = true;
                                    break;
                                }
                            }
                        }
                        // check role access
                        if (Code.Helpers.PeerRoleHelper.GetRoleAccess(pageId, null) == RoleAccessType.None)
                            allowAccountMenuShow = false;

                        //security check
                        if(pageId == "CustomerEmailSecurityRoutes")
                        {
                            // The page needs a package ID above 1. It is hidden when either quota
                            // key is missing, or when routes are not allowed and the sender-based
                            // routing domain allocation is 0. For example, routes not allowed with
                            // 5 domains allocated still shows it.
                            if(Utils.GetCurrentPackageId() > 1)
                            {
                                var packContext = PackagesHelper.GetLongCachedPackageContext(Utils.GetCurrentPackageId());
                                if (!packContext.Quotas.ContainsKey("EmailSecurity.CustomerRoutesAllowed") || !packContext.Quotas.ContainsKey("Exchange2013.SenderBasedRoutingDomains") || (!Convert.ToBoolean(packContext.Quotas["EmailSecurity.CustomerRoutesAllowed"]?.QuotaAllocatedValue) && packContext.Quotas["Exchange2013.SenderBasedRoutingDomains"]?.QuotaAllocatedValue == 0))
                                    allowAccountMenuShow = false;
                            }
                            else
                            {
                                allowAccountMenuShow = false;
                            }
                        }

                        // These pages get the current package appended after the XML parameters;
                        // package 7 adds "SpaceID=7".
                        if (pageId == "SpaceHome" || pageId == "LyncPhoneNumbers" || pageId == "SpaceScheduledTasks" || pageId == "SpaceAddons")
                            param.Add("SpaceID=" + Utils.GetCurrentPackageId());
                        // SpaceAddons needs a package ID above 1, while SpaceHome accepts any
                        // positive one.
                        if(pageId == "SpaceAddons" && Utils.GetCurrentPackageId() <= 1) allowAccountMenuShow = false;
                        if (pageId == "SpaceHome" && Utils.GetCurrentPackageId() <= 0) allowAccountMenuShow = false;

                        // This service call runs on every render that reaches an Ecommerce node.
                        if (pageId == "Ecommerce" && !ES.Services.Ecommerce.AllowUpdateCustomerProfile(PanelSecurity.SelectedUserId))
                            allowAccountMenuShow = false;

                        if (pageId == "DocumentationPhotoGallery")
                        {
                            // Each Documentation page reads a user settings group for the selected
                            // user, and a null group hides the page. Otherwise the named setting
                            // decides visibility, and peers also need role access to that page.
                            var azureBlobSettings = ES.Services.Users.GetUserSettings(PanelSecurity.SelectedUserId, "AzureBlobConnectionPolicy");

                            if (azureBlobSettings == null)
                            {
                                allowAccountMenuShow = false;
                            }
                            else
                            {
                                allowAccountMenuShow = Convert.ToBoolean(azureBlobSettings["DocumentationEnablePhotos"]);

                                if (allowAccountMenuShow && PanelSecurity.LoggedUser.IsPeer && Code.Helpers.PeerRoleHelper.GetRoleAccess("DocumentationPhotoGallery", "") == RoleAccessType.None)
                                    allowAccountMenuShow = false;
                            }
                        }

                        if (pageId == "DocumentationNotes")
                        {
                            var documentNotesSettings = ES.Services.Users.GetUserSettings(PanelSecurity.SelectedUserId, "NotesPolicy");
                            if (documentNotesSettings == null)
                            {
                                allowAccountMenuShow = false;
                            }
                            else
                            {
                                allowAccountMenuShow = Convert.ToBoolean(documentNotesSettings["DocumentationEnableNotes"]);

                                if (allowAccountMenuShow && PanelSecurity.LoggedUser.IsPeer && Code.Helpers.PeerRoleHelper.GetRoleAccess("DocumentationNotes", "") == RoleAccessType.None)
                                    allowAccountMenuShow = false;
                            }
                        }

                        if (pageId == "DocumentationPasswords")
                        {
                            // Passwords and certificates share the AzureKeyVaultPolicy group but
                            // read different keys, "Enabled" and
                            // "DocumentationEnableCertificates".
                            var documentSettings = ES.Services.Users.GetUserSettings(PanelSecurity.SelectedUserId, "AzureKeyVaultPolicy");

                            if (documentSettings == null)
                            {
                                allowAccountMenuShow = false;
                            }
                            else
                            {
                                allowAccountMenuShow = Convert.ToBoolean(documentSettings["Enabled"]);

                                if (allowAccountMenuShow && PanelSecurity.LoggedUser.IsPeer && Code.Helpers.PeerRoleHelper.GetRoleAccess("DocumentationPasswords", "") == RoleAccessType.None)
                                    allowAccountMenuShow = false;
                            }
                        }

                        if (pageId == "DocumentationCertificates")
                        {
                            var documentSettings = ES.Services.Users.GetUserSettings(PanelSecurity.SelectedUserId, "AzureKeyVaultPolicy");

                            if (documentSettings == null)
                            {
                                allowAccountMenuShow = false;
                            }
                            else
                            {
                                allowAccountMenuShow = Convert.ToBoolean(documentSettings["DocumentationEnableCertificates"]);

                                if (allowAccountMenuShow && PanelSecurity.LoggedUser.IsPeer && Code.Helpers.PeerRoleHelper.GetRoleAccess("DocumentationCertificates", "") == RoleAccessType.None)
                                    allowAccountMenuShow = false;
                            }
                        }

                    }

                    if (allowAccountMenuShow)
                    {
                        // An explicit url attribute is used as is. Otherwise the URL is built from
                        // pageId plus UserID and the collected parameters, such as SpaceID.
                        var actionUrl = string.IsNullOrEmpty(url)
                            ? PortalUtils.NavigatePageURL(pageId, "UserID", PanelSecurity.SelectedUserId.ToString(),
                                param.ToArray())
                            : url;

                        // The caption comes from the title attribute first, then the localized
                        // name of titlePageID, then the localized name of pageId.
                        MenuItem item = new MenuItem(!string.IsNullOrEmpty(title)
                            ? title
                            : string.IsNullOrEmpty(titlePageId)
                            ? PortalUtils.GetLocalizedPageName(pageId)
                            : PortalUtils.GetLocalizedPageName(titlePageId), "", "", actionUrl);

                        // An item is marked selected when its page is the current one, and a Home
                        // node is also selected when there is no current page ID.
                        if (PortalUtils.CurrentPageId == pageId || (pageId == "Home" && string.IsNullOrEmpty(PortalUtils.CurrentPageId)))
                        {
                            if (PortalUtils.CurrentPageId == "Ecommerce" && PortalUtils.CurrentCtl == "subscriptions_buy")
                            {
                                //force unselect because in automation we need to go back to shop after order is completed
                                //no other way to check this beside pag ctl
                            }
                            else
                            {
                                item.Selected = true;
                            }
                        }

                        // Target is set only when the attribute is given, so other items keep the
                        // Menu control's default.
                        if (!string.IsNullOrEmpty(target))
                            item.Target = target;

                        items.Add(item);

                        // build submenu
                        XmlNodeList submenu = node.SelectNodes("MenuItems/MenuItem");

                        // Only children of shown items are visited, so hiding a node also hides
                        // its whole subtree.
                        BindMenu(item.ChildItems, submenu);

                    }
                }
            }

        }

        public static bool CheckRequiredService(string requiredService)
        {
            // BindMenu calls this once for each node carrying requiredService.
            return ServersHelper.CheckRequiredServiceCached(requiredService);
        }

        public static bool CheckRequiredPolicy(string policyName, string propertyName)
        {
            // BindMenu calls this with the two halves of a requiredBoolPolicy value.
            return ServersHelper.CheckRequiredPolicyCached(policyName, propertyName);
        }
    }

}
