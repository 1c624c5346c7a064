/*
 * Builds the portal's top navigation menu into a MenuItemCollection for the current user and
 * hosting space. BindMenu is the entry point. It clears the collection, then appends marketplace,
 * user account, documentation, space, organization, VPS and Belnetia headers. It then works out
 * which sections are available from package quotas and installed server providers, and finally
 * walks the ASP.NET site map through BindSiteMap. Organization links are built by
 * CreateOrganizationMenuItem from the PackageId and ItemId fields, which BindMenu sets while it
 * runs, and FillSectionsStatuses must run before BindSiteMap because BindSiteMap reads the
 * dictionary it fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.Logic;
using TalleRex.Portal.Code.Models;

namespace TalleRex.Portal.SkinControls
{
    /// <summary>
    /// Holds the menu-building logic as protected methods and public fields for derived skin
    /// controls.
    /// </summary>
    public class BootstrapTopMenuBase : TalleRexControlBase
    {
        /// <summary>
        /// Space id written into organization link URLs as SpaceID; BindMenu first sets it from the
        /// current package and later overwrites it with the package returned by
        /// Utils.GetCurrentOrgId.
        /// </summary>
        public int PackageId;
        /// <summary>
        /// Organization id written into organization link URLs as ItemID; it stays 0 until BindMenu
        /// assigns it, and 0 makes the organization menu offer only the create-organization link.
        /// </summary>
        public int ItemId;

        /// <summary>
        /// Shortcut for links that carry ItemID, SpaceID, ctl and moduleDefId: AddItemToUrl is
        /// forced true, so pidName becomes the target page and midName the moduleDefId, while text
        /// is a resource key suffix looked up as "Text." + text.
        /// </summary>
        protected MenuItem CreateMenuItem(string text, string key, string icon = null, string pidName = "SpaceExchangeServer", string midName = "exchangeserver")
        {
            return CreateOrganizationMenuItem(new MenuItemModel
            {
                Text = text,
                Key = key,
                Icon = icon,
                AddItemToUrl = true,
                PidName = pidName,
                MidName = midName
            });
        }

        /// <summary>
        /// Empty or whitespace PidName and MidName are replaced on the passed model itself, so the
        /// caller sees the defaults afterwards, and PackageId and ItemId are read from the fields
        /// at call time. Example: Key "mailboxes", PackageId 7, ItemId 12 and AddItemToUrl true
        /// give a link to the PidName page with ItemID=12, SpaceID=7, ctl=mailboxes and moduleDefId
        /// set to MidName.
        /// </summary>
        protected MenuItem CreateOrganizationMenuItem(MenuItemModel menuItemModel)
        {
            if (string.IsNullOrWhiteSpace(menuItemModel.PidName)) menuItemModel.PidName = "SpaceExchangeServer";
            if (string.IsNullOrWhiteSpace(menuItemModel.MidName)) menuItemModel.MidName = "exchangeserver";

            // With AddItemToUrl false, PidName is ignored: the link always goes to the
            // SpaceExchangeServer page, and that key is also the one used in the selection test
            // below.
            string packageIDKey = menuItemModel.AddItemToUrl ? menuItemModel.PidName : "SpaceExchangeServer";

            var menu = new MenuItem
            {
                Text = GetLocalizedString("Text." + menuItemModel.Text),
                NavigateUrl = menuItemModel.AddItemToUrl
                    ? PortalUtils.NavigatePageURL(packageIDKey
                        , "ItemID", ItemId.ToString()
                        , "SpaceID=" + PackageId
                        , "ctl=" + menuItemModel.Key
                        , "moduleDefId=" + menuItemModel.MidName)
                    : PortalUtils.NavigatePageURL(packageIDKey
                        , "SpaceID", PackageId.ToString()
                        , "ctl=" + menuItemModel.Key
                        , "moduleDefId=exchangeserver")
            };
            // Selected only when both the current page and the current control key match, so two
            // links to the same page with different ctl values highlight independently.
            if (PortalUtils.CurrentPageId == packageIDKey && PortalUtils.CurrentCtl == menuItemModel.Key)
            {
                menu.Selected = true;
            }

            return menu;
        }

        /// <summary>
        /// Recursively turns a site map node and its permitted descendants into one menu item
        /// appended to items. A node is dropped with its whole subtree when it is titled account
        /// home, when the peer-role check gives no access, or when it has a viewRoles attribute
        /// that does not list the selected user's role. It reads _sectionsStatuses, so
        /// FillSectionsStatuses must have run first.
        /// </summary>
        protected void BindSiteMap(MenuItemCollection items, SiteMapNode node)
        {
            // The title is lower-cased before comparing, so "Account Home" and "ACCOUNT HOME" are
            // both skipped.
            if (node.Title.ToLower().Equals("account home")) //skip account home - it's duplicated in top menu
                return;
            if (PeerRoleHelper.GetRoleAccess(node.Key) == RoleAccessType.None)
            {
                return;
            }

            string[] viewRoles = null;

            // viewRoles is split on commas without trimming, and string[].Contains is
            // case-sensitive, so each entry must match the role enum's name exactly, as in
            // "Administrator,Reseller"; with no attribute every role passes.
            if (node["viewRoles"] != null)
                viewRoles = node["viewRoles"].Split(',');
            if (viewRoles != null)
            {
                if (!viewRoles.Contains(PanelSecurity.SelectedUser.Role.ToString()))
                {
                    return;
                }
            }

            var item = new MenuItem
            {
                Text = node.Title,
                
                NavigateUrl = node.Url,
                ImageUrl = node["icon"]
            };
            // Highlights the node of the current site map page; as a special case, while
            // GlobalExchangeMailboxRules is current, the UserAccountPolicySettings entry is
            // highlighted as well.
            if (SiteMap.CurrentNode?.Key == node?.Key || ((SiteMap.CurrentNode?.Key == "GlobalExchangeMailboxRules") && (node?.Key == "UserAccountPolicySettings")))
            {
                item.Selected = true;
            }

            // Nodes whose roles include reseller, in any case, get the selected user's id appended
            // when the selected user is a reseller and the node has a URL; the id is appended with
            // "&", so a URL ending in ?pid=Customers with SelectedUserId 42 gains &UserID=42.
            if (node.Roles.Cast<string>()
                .Any(r => string.Equals(r, "reseller", StringComparison.InvariantCultureIgnoreCase))
                && PanelSecurity.SelectedUser.Role == UserRole.Reseller
                && !String.IsNullOrEmpty(item.NavigateUrl))
            {
                item.NavigateUrl += String.Format("&{0}={1}", "UserID", PanelSecurity.SelectedUserId.ToString());
            }

            // Children are skipped by lower-cased title when the matching section flag is false,
            // and a title that differs from these literals is never filtered by them; surviving
            // children recurse into item.ChildItems, so deeper levels are filtered the same way.
            if (node.HasChildNodes)
            {
                foreach (SiteMapNode childItem in node.ChildNodes)
                {
                    if (childItem.Title.ToLower() == "email routes" && !_sectionsStatuses[TalleRexSections.EmailRoutes])
                    {
                        continue;
                    }

                    if (childItem.Title.ToLower() == "veeam dashboard" && !_sectionsStatuses[TalleRexSections.VeeamDashboard])
                    {
                        continue;
                    }

                    if (childItem.Title.ToLower() == "devices" && !_sectionsStatuses[TalleRexSections.Devices])
                    {
                        continue;
                    }

                    if (childItem.Title.ToLower() == "disk space dashboard" && !_sectionsStatuses[TalleRexSections.DiskSpaceDashboard])
                    {
                        continue;
                    }

                    if (childItem.Title.ToLower() == "bandwidth dashboard" && !_sectionsStatuses[TalleRexSections.BandwidthDashboard])
                    {
                        continue;
                    }

                    if (childItem.Title.ToLower() == "receivables dashboard" && !_sectionsStatuses[TalleRexSections.ReceivablesDashboard])
                    {
                        continue;
                    }

                    if (childItem.Title.ToLower() == "cloud folders dashboard" && !_sectionsStatuses[TalleRexSections.CloudFoldersDashboard])
                    {
                        continue;
                    }

                    if (childItem.Title.ToLower() == "azure dashboard" && !_sectionsStatuses[TalleRexSections.AzureDashboard])
                    {
                        continue;
                    }

                    if (childItem.Title.ToLower() == "choco feeds" && !_sectionsStatuses[TalleRexSections.ChocoFeeds])
                    {
                        continue;
                    }

                    if (childItem.Title.ToLower() == "rds servers" && !_sectionsStatuses[TalleRexSections.RDSServers])
                    {
                        continue;
                    }

                    if (childItem.Title.ToLower() == "storage spaces" && !_sectionsStatuses[TalleRexSections.StorageSpaces])
                    {
                        continue;
                    }

                    if (childItem.Title.ToLower() == "storage volumes" && !_sectionsStatuses[TalleRexSections.StorageVolumes])
                    {
                        continue;
                    }

                    if (childItem.Title.ToLower() == "ip addresses" && !_sectionsStatuses[TalleRexSections.IPAddresses])
                    {
                        continue;
                    }

                    if (childItem.Title.ToLower() == "rds users" && !_sectionsStatuses[TalleRexSections.RDSUsers])
                    {
                        continue;
                    }

                    if (childItem.Title.ToLower() == "virtual networks" && !_sectionsStatuses[TalleRexSections.VirtualNetworks])
                    {
                        continue;
                    }

                    BindSiteMap(item.ChildItems, childItem);
                }
            }

            // An item is kept only if it links somewhere or still has a child after filtering, so
            // a pure heading whose children were all removed disappears.
            if (item.ChildItems.Count > 0 || !string.IsNullOrEmpty(item.NavigateUrl))
            {
                items.Add(item);
            }
        }

        /// <summary>
        /// Rebuilds the whole top menu into menuItems, and headers appear in the order they are
        /// added here. Earlier contents are cleared first, so repeated calls do not duplicate
        /// entries. Most optional headers are added only when they end up with children; the
        /// exceptions are the standalone marketplace link and Belnetia.
        /// </summary>
        protected void BindMenu(MenuItemCollection menuItems)
        {
            menuItems.Clear();

            var currentPageId = PortalUtils.GetCurrentPageId();

            // marketplace
            var marketplaceLink = PrepareMarketplaceSection();
            if (marketplaceLink != null)
            {
                menuItems.Add(marketplaceLink);
            }

            // Add user menu
            var userMenu = new MenuItem(GetLocalizedString("UserAccountMenu.Text"))
            {
                Selectable = false,
                ImageUrl = "fa fa-lg fa-fw fa-home"
            };
            menuItems.Add(userMenu);
            // The user account header is always added and is not selectable; its children come
            // from the UserMenu module menu.
            UserAccountMenu.BindMenu(userMenu.ChildItems, PortalUtils.GetModuleMenuItems("UserMenu"));

            // packageContext stays null when there is no package, which hides the organization,
            // VPS and Belnetia menus below.
            PackageId = Utils.GetCurrentPackageId();
            PackageContext packageContext = null;
			
            if (PackageId > 0)
            {
                // packageContext supplies the resource groups that gate the organization, VPS and
                // Belnetia menus, and the quotas read by FillSectionsStatuses.
                packageContext = PackagesHelper.GetLongCachedPackageContext(PackageId);
            }

            //Add documentation menu
            var documentationMenu = new MenuItem();

            // showMenu starts true and is cleared only when none of the five documentation
            // features is enabled.
            bool showMenu = true;

            // Each documentation flag needs both peer-role access and an enabled setting; a null
            // settings object yields false, because the null-conditional index gives null and
            // Convert.ToBoolean treats null as false.
            bool isDocumentationPhotoGallery = PeerRoleHelper.GetRoleAccess("DocumentationPhotoGallery") != RoleAccessType.None && Convert.ToBoolean(ES.Services.Users.GetUserSettings(PanelSecurity.EffectiveUserId, "AzureBlobConnectionPolicy")?["DocumentationEnablePhotos"]);
            bool isDocumentationNotes = PeerRoleHelper.GetRoleAccess("DocumentationNotes") != RoleAccessType.None && Convert.ToBoolean(ES.Services.Users.GetUserSettings(PanelSecurity.EffectiveUserId, "NotesPolicy")?["DocumentationEnableNotes"]);
            bool isDocumentationPasswords = PeerRoleHelper.GetRoleAccess("DocumentationPasswords") != RoleAccessType.None && Convert.ToBoolean(ES.Services.Users.GetUserSettings(PanelSecurity.EffectiveUserId, "AzureKeyVaultPolicy")?["Enabled"]);
            bool isDocumentationCertificates = PeerRoleHelper.GetRoleAccess("DocumentationCertificates") != RoleAccessType.None && Convert.ToBoolean(ES.Services.Users.GetUserSettings(PanelSecurity.EffectiveUserId, "AzureKeyVaultPolicy")?["DocumentationEnableCertificates"]);

            bool isDocumentationAuthorizerPeer = false;
            // The authorizer flag comes from the owner's settings, not the effective user's. User
            // id 1 uses itself, and any other id looks up its OwnerId first: for example, user 57
            // owned by user 3 reads user 3's AuthorizerPolicy.
            int currentUserOwnerId = PanelSecurity.EffectiveUserId == 1 ? 1 : ES.Services.Users.GetUserById(PanelSecurity.EffectiveUserId).OwnerId;
            UserSettings authorizerSettings = ES.Services.Users.GetSettingsFromOtherUser(currentUserOwnerId, "AuthorizerPolicy");

            if (authorizerSettings != null)
            {
                isDocumentationAuthorizerPeer = Convert.ToBoolean(authorizerSettings["DocumentationEnableOverrideAuthorizerPeer"]);
            }

            if (!isDocumentationPhotoGallery && !isDocumentationNotes && !isDocumentationPasswords && !isDocumentationAuthorizerPeer && !isDocumentationCertificates) { showMenu = false; }

            if ((PanelSecurity.SelectedUser.Role == UserRole.Administrator || PanelSecurity.SelectedUser.Role == UserRole.Reseller || PanelSecurity.SelectedUser.Role == UserRole.User) && showMenu) //Only Admins, Resellers and Users
            {
                documentationMenu = new MenuItem("Documentation")
                {
                    Selectable = false,
                    ImageUrl = "fa fa-lg fa-fw fa-folder"
                };

                // Child links come from the DocumentationMenu module menu and are filtered below
                // by their pid values.
                UserAccountMenu.BindMenu(documentationMenu.ChildItems, PortalUtils.GetModuleMenuItems("DocumentationMenu"));

                // The authorizer settings link is appended after the module items. It needs both
                // the owner's override flag and access to the authorizer_settings control of
                // SpaceExchangeServer, and it is built with the ItemId field as it stands before
                // BindMenu assigns ItemId further down.
                if (isDocumentationAuthorizerPeer && PeerRoleHelper.GetRoleAccess("SpaceExchangeServer", "authorizer_settings") != RoleAccessType.None)
                {
                    MenuItem authorizerMenuItem = CreateMenuItem("AuthorizerSettings", "authorizer_settings");
                    // UserID is appended so that the settings page opens for the selected user.
                    authorizerMenuItem.NavigateUrl += "&UserID=" + PanelSecurity.SelectedUserId.ToString();
                    documentationMenu.ChildItems.Add(authorizerMenuItem);
                }

                //Loop though child menu items, remove nav link if documentation feature is disabled, and add ItemId.
                foreach (MenuItem childItem in documentationMenu.ChildItems.Cast<MenuItem>().ToArray()) //Converts to array (copy) before modify the collection
                {
                    // A child is removed when its URL targets a documentation page whose feature
                    // flag is false, matched on the pid=... substring, so links without those pid
                    // values stay. Removing from a collection while enumerating it would throw,
                    // which is why the loop walks a copy. Each kept link gets &ItemID= with the
                    // current organization id, looked up once per kept child.
                    if ((!isDocumentationPhotoGallery && childItem.NavigateUrl.Contains("pid=DocumentationPhotoGallery")) ||
                        (!isDocumentationNotes && childItem.NavigateUrl.Contains("pid=DocumentationNotes")) ||
                        (!isDocumentationPasswords && childItem.NavigateUrl.Contains("pid=DocumentationPasswords")) ||
                        (!isDocumentationCertificates && childItem.NavigateUrl.Contains("pid=DocumentationCertificates")))
                    {
                        documentationMenu.ChildItems.Remove(childItem);
                    }
                    else {
                        int currentItemID = Utils.GetCurrentOrgId(out _);
                        childItem.NavigateUrl += "&ItemID=" + currentItemID;
                    }
                }

                //Only show Documentation header if there are child menu items to show
                if (documentationMenu.ChildItems.Count > 0)
                {
                    menuItems.Add(documentationMenu);
                }
            }
            // Add Space management
            if ((PanelSecurity.SelectedUser.Role != UserRole.Administrator
                && (PanelSecurity.SelectedUser.Role != UserRole.Reseller || currentPageId != "Home" && currentPageId != "UserCustomers")
                || currentPageId == "SpaceHome")
                && PackageId > 0)
            {
                // space menu	
                var spaceMenu = new MenuItem(GetLocalizedString("SpaceMenu.Text"))
                {
                    Selectable = false,
                    ImageUrl = "fa fa-lg fa-fw fa-cloud"
                };
                // Reached when a package exists and either the page is SpaceHome or the selected
                // user is neither an Administrator nor a Reseller viewing Home or UserCustomers,
                // since && binds tighter than ||. Example: a reseller with package 5 sees this
                // menu on SpaceHome but not on Home, and an administrator sees it only on
                // SpaceHome.
                SpaceMenu.BindMenu(spaceMenu.ChildItems, PortalUtils.GetModuleMenuItems("SpaceMenu"), packageContext, PackageId, menuItems);
                
                //We don't want to show an empty Cloud menu header, only if there are child menu items
                if (spaceMenu.ChildItems.Count > 0)
                {
                    menuItems.Add(spaceMenu);
                }
            }

            // Both fields are reassigned from the current organization: ItemId gets its id and
            // PackageId the package returned through the out parameter. From here on, organization
            // links use this PackageId, while packageContext still reflects the package read
            // earlier.
            ItemId = Utils.GetCurrentOrgId(out PackageId);

            // organization menu
            if ((PanelSecurity.SelectedUser.Role != UserRole.Administrator && PanelSecurity.SelectedUser.Role != UserRole.Reseller || currentPageId == "SpaceHome")
                && packageContext != null && packageContext.Groups.ContainsKey("Hosted Organizations"))
            {
                // The organization, VPS and Belnetia headers share one gate: a package context
                // containing the named resource group, plus either a selected user who is neither
                // Administrator nor Reseller, or the SpaceHome page.
                var orgMenu = new MenuItem(GetLocalizedString("OrganizationMenu.Text"))
                {
                    Selectable = false,
                    ImageUrl = "fa fa-lg fa-fw fa-building-o"
                };
                // With an organization selected, the builder fills the children, using
                // CreateOrganizationMenuItem to make each link and GetLocalizedString for
                // captions; without one, the only child is a create-organization link.
                if (ItemId > 0)
                {
                    var orgMenuBuilder = new OrganizationMenuBuilder(PackageId, CreateOrganizationMenuItem, GetLocalizedString, null, null, false, true, true, ItemId, false, true);
                    orgMenuBuilder.BindMenu(orgMenu.ChildItems);
                }
                else
                {
                    orgMenu.ChildItems.Add(CreateMenuItem("CreateOrganization", "create_organization", "Icons/create_organization_48.png"));
                }

                if (orgMenu.ChildItems.Count > 0)
                    menuItems.Add(orgMenu);
            }

            // VPS menu
            if ((PanelSecurity.SelectedUser.Role != UserRole.Administrator && PanelSecurity.SelectedUser.Role != UserRole.Reseller
                 || currentPageId == "SpaceHome")
                && packageContext != null && packageContext.Groups.ContainsKey("VPS"))
            {
                var vpsMenu = new MenuItem(GetLocalizedString("VPS2016.Text"))
                {
                    ImageUrl = "fa fa-lg fa-fw fa-desktop",
                    Selectable = false
                };
                // VPS children are built from the package context, and the header is dropped if
                // none are produced.
                VpsMenu.PrepareVPS2016Menu(vpsMenu.ChildItems, packageContext);
                if (vpsMenu.ChildItems.Count > 0)
                    menuItems.Add(vpsMenu);
            }

            //Belnetia Advanced Menu
            if ((PanelSecurity.SelectedUser.Role != UserRole.Administrator && PanelSecurity.SelectedUser.Role != UserRole.Reseller
                || currentPageId == "SpaceHome")
                && packageContext != null && packageContext.Groups.ContainsKey("Belnetia"))
            {

                //Build the Belnetia menu tree
                var belnetiaMenu = new MenuItem(GetLocalizedString("Belnetia.Text"))
                {
                    Selectable = false,
                    ImageUrl = "fa fa-lg fa-fw fa-bug"
                };
                // Unlike the other headers, Belnetia is added even when it ends up with no
                // children.
                menuItems.Add(belnetiaMenu);
                // Filled after the header is added, with the same SpaceMenu binder as the space
                // menu but from the BelnetiaMenu module items.
                SpaceMenu.BindMenu(belnetiaMenu.ChildItems, PortalUtils.GetModuleMenuItems("BelnetiaMenu"), packageContext, PackageId, menuItems);
            }

            // Must run before the site map loop, because BindSiteMap and the dashboards test below
            // index _sectionsStatuses; a null packageContext still works and leaves the
            // quota-based sections off.
            FillSectionsStatuses(packageContext);

            foreach (SiteMapNode node in SiteMap.RootNode.ChildNodes)
            {
                // The top-level dashboards node is dropped when all six dashboard sections are
                // off, and the Devices flag is not part of this test; otherwise its children are
                // filtered one by one inside BindSiteMap.
                if (node.Title.ToLower() == "dashboards" &&
                    !_sectionsStatuses[TalleRexSections.DiskSpaceDashboard] &&
                    !_sectionsStatuses[TalleRexSections.BandwidthDashboard] &&
                    !_sectionsStatuses[TalleRexSections.AzureDashboard] &&
                    !_sectionsStatuses[TalleRexSections.ReceivablesDashboard] &&
                    !_sectionsStatuses[TalleRexSections.VeeamDashboard] &&
                    !_sectionsStatuses[TalleRexSections.CloudFoldersDashboard]
                )
                {
                    continue;
                }
                BindSiteMap(menuItems, node);
            }
        }

        /// <summary>
        /// Returns the marketplace purchase link, or null so that BindMenu adds nothing. All five
        /// conditions must hold and are evaluated left to right, so the ecommerce service call runs
        /// only after the service and role checks pass. The selected user must be Administrator,
        /// Reseller or User, and the logged user one of the seven listed roles.
        /// </summary>
        private MenuItem PrepareMarketplaceSection()
        {
            var moduleDefId = "ecommerce";
            var pageId = "Ecommerce";
            var ctl = "subscriptions_buy";

            string[] allowedRolesForSelectedUser = { "Administrator", "Reseller", "User" };
            string[] allowedRolesForLoggedUser = { "Administrator", "Reseller", "PlatformCSR", "ResellerCSR", "PlatformHelpdesk", "ResellerHelpdesk", "User" };

            if (ServersHelper.CheckRequiredServiceCached(pageId) 
                && IsSelectedUserInRole(allowedRolesForSelectedUser) 
                && IsLoggedUserInRole(allowedRolesForLoggedUser) 
                && ES.Services.Ecommerce.AllowUpdateCustomerProfile(PanelSecurity.SelectedUserId) 
                && TalleRex.Portal.Code.Helpers.PeerRoleHelper.GetRoleAccess(pageId) != RoleAccessType.None) 
            {
                var marketplaceLinkMenu = new MenuItem(GetLocalizedString("MarketplaceLinkMenu"));
                marketplaceLinkMenu.Selectable = true;
                marketplaceLinkMenu.ImageUrl = "fa fa-lg fa-fw fa-shopping-cart";
                marketplaceLinkMenu.NavigateUrl = PortalUtils.NavigatePageURL(pageId, 
                    "UserID", PanelSecurity.SelectedUserId.ToString(),
                    new string[] { 
                        "moduleDefId=" + moduleDefId, 
                        "ctl=" + ctl
                    });
                // Highlighted only on the Ecommerce page with the subscriptions_buy control.
                if (PortalUtils.CurrentPageId == pageId && PortalUtils.CurrentCtl == ctl)
                {
                    marketplaceLinkMenu.Selected = true;
                }
                return marketplaceLinkMenu;
            }

            return null;
        }

        /// <summary>
        /// Lower-cases both the logged user's role enum name and every listed role before
        /// comparing, so PlatformCSR matches "platformcsr"; an empty list gives false.
        /// </summary>
        private bool IsLoggedUserInRole(params string[] expectedRoles)
        {
            string currentUserRole = PanelSecurity.LoggedUser.Role.ToString();
            return expectedRoles.Select(r => r.ToLower()).Contains(currentUserRole.ToLower());
        }


        /// <summary>
        /// The same test, applied to the selected user rather than the logged user.
        /// </summary>
        private bool IsSelectedUserInRole(params string[] expectedRoles)
        {
            string currentUserRole = PanelSecurity.SelectedUser.Role.ToString();
            return expectedRoles.Select(r => r.ToLower()).Contains(currentUserRole.ToLower());
        }

        /// <summary>
        /// Section availability keyed by section. It is null until the first FillSectionsStatuses
        /// call and is replaced by a new dictionary on each call, so BindSiteMap needs that call to
        /// have happened first.
        /// </summary>
        private Dictionary<TalleRexSections, bool> _sectionsStatuses { get; set; }

        /// <summary>
        /// Devices and VeeamDashboard come from package quotas, and StorageVolumes from
        /// EnterpriseStorageHelper.S2DEnabled. Every other flag is true when at least one server
        /// reports a matching service. Every key that BindSiteMap reads is added here.
        /// </summary>
        private void FillSectionsStatuses(PackageContext cntx)
        {
            _sectionsStatuses = new Dictionary<TalleRexSections, bool>();
            
            var allServers = ES.Services.Servers.GetServersWithServices();
            // With a null context both quotas are null, so the two quota-based sections come out
            // false.
            var veeamQuota = cntx?.Quotas["HostedSolution.DeviceBackupReportEnabled"];
            var devicesQuota = cntx?.Quotas["HostedSolution.Devices"];

            

            // A quota counts as enabled at an allocated value of 1 or more, or of exactly -1; 0,
            // other negatives or a missing quota give false, since lifted comparisons with null
            // are false. Example: 5 gives true, -1 gives true and 0 gives false.
            _sectionsStatuses.Add(TalleRexSections.Devices, devicesQuota?.QuotaAllocatedValue >= 1 || devicesQuota?.QuotaAllocatedValue == -1);
            _sectionsStatuses.Add(TalleRexSections.VeeamDashboard, veeamQuota?.QuotaAllocatedValue >= 1 || veeamQuota?.QuotaAllocatedValue == -1);

            // One bool per server for each section, reduced with Any below, so a single qualifying
            // server enables a section and an empty server list disables them all.
            List<bool> hasEmailRoutes = new List<bool>();
            List<bool> hasStorageDashboards = new List<bool>();
            List<bool> hasPerformanceDashboards = new List<bool>();
            List<bool> hasAzureDashboards = new List<bool>();
            List<bool> hasReceivablesDashboards = new List<bool>();
            List<bool> hasCloudFoldersDashboards = new List<bool>();
            List<bool> hasChocoFeeds = new List<bool>();
            List<bool> hasRDSServers = new List<bool>();
            List<bool> hasRDSUsers = new List<bool>();
            List<bool> hasStorageSpaces = new List<bool>();
            List<bool> hasIPAddresses = new List<bool>();
            List<bool> hasVirtualNetworks = new List<bool>();

            foreach (var server in allServers)
            {
                // Provider checks lower-case ProviderName and test for a substring, so any
                // provider whose name contains the fragment counts, regardless of case.
                List<ServiceInfo> services = server.ServiceInfos;

                hasEmailRoutes.Add(services.Exists(s => s.ProviderName.ToLower().Contains("spamexperts"))); //No Requirements
                // Combined requirements are checked within one server: server A with only IIS and
                // server B with only storagespace leave both storage and bandwidth dashboards off,
                // while StorageSpaces and IPAddresses become true.
                hasStorageDashboards.Add(services.Exists(s => s.ProviderName.ToLower().Contains("iis")) && //Requires IIS and S2D
                                         services.Exists(s => s.ProviderName.ToLower().Contains("storagespace")));
                hasPerformanceDashboards.Add(services.Exists(s => s.ProviderName.ToLower().Contains("iis")) && //Requires IIS and S2D
                                             services.Exists(s => s.ProviderName.ToLower().Contains("storagespace")));
                hasAzureDashboards.Add(services.Exists(s => s.ProviderName.ToLower().Contains("microsoftonlineservices")));//No Requirements
                hasReceivablesDashboards.Add(services.Exists(s => s.ProviderName.ToLower().Contains("authorize")));//No Requirements
                hasCloudFoldersDashboards.Add(services.Exists(s => s.ProviderName.ToLower().Contains("enterprisestorage")));//No Requirements

                // ChocoFeeds is the one flag matched on ServiceName, by whole lower-cased equality
                // with remote desktop rather than by a provider substring.
                hasChocoFeeds.Add(services.Exists(s => s.ServiceName.ToLower() == "remote desktop"));//Checks for service
                hasRDSServers.Add(services.Exists(s => s.ProviderName.ToLower().Contains("remotedesktopservices")));//Checks for remote desktop service
                hasRDSUsers.Add(services.Exists(s => s.ProviderName.ToLower().Contains("remotedesktopservices")));//No Requirements

                hasStorageSpaces.Add(services.Exists(s => s.ProviderName.ToLower().Contains("storagespace")));//No Requirements
                hasIPAddresses.Add(services.Exists(s => s.ProviderName.ToLower().Contains("iis")) || services.Exists(s => s.ProviderName.ToLower().Contains("hyperv")
                ));//No Requirements
                hasVirtualNetworks.Add(services.Exists(s => s.ProviderName.ToLower().Contains("scvmm"))); //No Requirements
            }

            // Each guard keeps a key already present from being added twice, which Dictionary.Add
            // would reject with an ArgumentException.
            if (!_sectionsStatuses.ContainsKey(TalleRexSections.EmailRoutes))
            {
                _sectionsStatuses.Add(TalleRexSections.EmailRoutes, hasEmailRoutes.Any(s => s));
            }

            if (!_sectionsStatuses.ContainsKey(TalleRexSections.DiskSpaceDashboard))
            {
                _sectionsStatuses.Add(TalleRexSections.DiskSpaceDashboard, hasStorageDashboards.Any(s => s));
            }

            if (!_sectionsStatuses.ContainsKey(TalleRexSections.BandwidthDashboard))
            {
                _sectionsStatuses.Add(TalleRexSections.BandwidthDashboard, hasPerformanceDashboards.Any(s => s));
            }

            if (!_sectionsStatuses.ContainsKey(TalleRexSections.AzureDashboard))
            {
                _sectionsStatuses.Add(TalleRexSections.AzureDashboard, hasAzureDashboards.Any(s => s));
            }

            if (!_sectionsStatuses.ContainsKey(TalleRexSections.ReceivablesDashboard))
            {
                _sectionsStatuses.Add(TalleRexSections.ReceivablesDashboard, hasReceivablesDashboards.Any(s => s));
            }

            if (!_sectionsStatuses.ContainsKey(TalleRexSections.CloudFoldersDashboard))
            {
                _sectionsStatuses.Add(TalleRexSections.CloudFoldersDashboard, hasCloudFoldersDashboards.Any(s => s));
            }


            if (!_sectionsStatuses.ContainsKey(TalleRexSections.ChocoFeeds))
            {
                _sectionsStatuses.Add(TalleRexSections.ChocoFeeds, hasChocoFeeds.Any(s => s));
            }

            if (!_sectionsStatuses.ContainsKey(TalleRexSections.RDSServers))
            {
                _sectionsStatuses.Add(TalleRexSections.RDSServers, hasRDSServers.Any(s => s));
            }

            if (!_sectionsStatuses.ContainsKey(TalleRexSections.RDSUsers))
            {
                _sectionsStatuses.Add(TalleRexSections.RDSUsers, hasRDSUsers.Any(s => s));
            }

            if (!_sectionsStatuses.ContainsKey(TalleRexSections.StorageSpaces))
            {
                _sectionsStatuses.Add(TalleRexSections.StorageSpaces, hasStorageSpaces.Any(s => s));
            }

            if (!_sectionsStatuses.ContainsKey(TalleRexSections.StorageVolumes))
            {
                // StorageVolumes does not use the server scan; it takes the result of S2DEnabled
                // directly.
                _sectionsStatuses.Add(TalleRexSections.StorageVolumes, TalleRex.Portal.EnterpriseStorageHelper.S2DEnabled());
            }

            if (!_sectionsStatuses.ContainsKey(TalleRexSections.IPAddresses))
            {
                _sectionsStatuses.Add(TalleRexSections.IPAddresses, hasIPAddresses.Any(s => s));
            }

            if (!_sectionsStatuses.ContainsKey(TalleRexSections.VirtualNetworks))
            {
                _sectionsStatuses.Add(TalleRexSections.VirtualNetworks, hasVirtualNetworks.Any(s => s));
            }
        }
    }
}
