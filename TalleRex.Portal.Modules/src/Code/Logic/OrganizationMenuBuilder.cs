/*
 * Builds the hosted-organization navigation menu as ASP.NET MenuItem trees, adding one header
 * group per service the package contexts offer and filling each group with the pages the quotas
 * permit. BindMenu is the entry point. It reads the selection cookie and the current control key,
 * then runs the section builders in a fixed order, and each builder calls CreateMenuItem and
 * AddIfAllowed for its pages. CreateMenuItem is where role-based denial, the caller's item factory
 * and selection tracking meet, sharing selectedItem, defaultCtl, currentParentGeneralKey and
 * selectedItemFromCookies across the whole pass. With no package contexts every quota and group
 * check passes.
 */
#region

using System;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.Models;
using TalleRex.Portal.Modules;
using TalleRex.EnterpriseServer;

#endregion

namespace TalleRex.Portal.Code.Logic
{
    /// <summary>
    /// Takes the menu root and item factory from the caller or builds its own; after BindMenu,
    /// OrganizationMenuRoot and ExchangeMenuRoot are left pointing at the group headers that were
    /// filled.
    /// </summary>
    public class OrganizationMenuBuilder
    {
        /// <summary>
        /// Default page id for every item. CreateMenuItem compares it with
        /// PortalUtils.CurrentPageId before reselecting an item from the cookie or the current
        /// control key, and passes it to PeerRoleHelper for access checks.
        /// </summary>
        public const string PID_SPACE_EXCHANGE_SERVER = "SpaceExchangeServer";
        /// <summary>
        /// Default module id, passed through the MenuItemModel to the item factory and not read
        /// otherwise in this class.
        /// </summary>
        public const string MID_EXCHANGE_SERVER = "exchangeserver";
        /// <summary>
        /// Name of the cookie holding the key of the last selected item; BindMenu reads it and
        /// CreateMenuItem writes it.
        /// </summary>
        public const string ORGANIZATION_CTL = "OrganizationCtl";

        /// <summary>
        /// Turns a MenuItemModel into a MenuItem. Whether it returns the item already Selected
        /// drives the cookie write in CreateMenuItem.
        /// </summary>
        private readonly Func<MenuItemModel, MenuItem> _createMenuItemFunc;
        /// <summary>
        /// Maps a resource key such as "Text.ExchangeGroup" to display text.
        /// </summary>
        private readonly Func<string, string> _localizedStringFunc;
        /// <summary>
        /// Organization item id passed to the O365 settings lookups and to MosHelper; 0 when the
        /// caller gives none.
        /// </summary>
        private readonly int _currentItemId;
        /// <summary>
        /// In peer-role mode, user lookups use PanelSecurity.SelectedUserId instead of
        /// EffectiveUserId, several tenant and quota gates are bypassed, and peer-only pages such
        /// as BotSettings appear.
        /// </summary>
        private readonly bool _forPeerRole;

        /// <summary>
        /// Key read from the OrganizationCtl cookie at the start of BindMenu; null when the request
        /// carried no such cookie.
        /// </summary>
        private string defaultCtl;
        /// <summary>
        /// Item holding the selection in the current BindMenu pass. Once it is set by a match on
        /// the current control key, later items are no longer considered for fallback selection.
        /// </summary>
        private MenuItem selectedItem;
        /// <summary>
        /// True when the fallback selection rests on the cookie key, false when it rests on the
        /// current control key, and null until a key has matched on this instance. A cookie-based
        /// choice can still be overridden by a later item.
        /// </summary>
        private bool? selectedItemFromCookies;
        /// <summary>
        /// General control key of the page being shown, or an empty string when it could not be
        /// resolved.
        /// </summary>
        private string currentParentGeneralKey;
        /// <summary>
        /// Records whether OrganizationMenuRoot came from the constructor, because the property
        /// itself is overwritten once the organization section has been built.
        /// </summary>
        private readonly bool _organizationMenuRootFromCaller;
        
        /// <summary>
        /// Header under which organization pages go. It is supplied by the caller or replaced by
        /// the header built in PrepareOrganizationMenuRoot.
        /// </summary>
        public MenuItem OrganizationMenuRoot { get; private set; }

        /// <summary>
        /// Header of the last Exchange section built. PrepareBlackBerryMenuRoot appends BlackBerry
        /// pages to it when PutBlackBerryInExchange is set.
        /// </summary>
        public MenuItem ExchangeMenuRoot { get; private set; }

        public bool PutBlackBerryInExchange { get; private set; }

        /// <summary>
        /// When false, the OrganizationHome page is left out of the organization section.
        /// </summary>
        public bool AddOrgHome { get; set; }

        /// <summary>
        /// When true, CreateMenuItem asks PeerRoleHelper about each page and drops pages whose
        /// access is Deny.
        /// </summary>
        public bool CheckAccess { get; set; }

        /// <summary>
        /// Package ids given to the constructor; null means no filtering by package.
        /// </summary>
        public int[] Packages { get; private set; }

        /// <summary>
        /// One package context per entry of Packages, in the same order. Null entries are skipped
        /// by the checks. When Packages is null this is null too, and CheckQuota and GroupsContains
        /// then return true for everything.
        /// </summary>
        public PackageContext[] Cntxs { get; private set; }

        /// <summary>
        /// When true, each section writes its pages straight into the collection it receives,
        /// without creating a header item.
        /// </summary>
        private bool ShortMenu { get; set; }

        /// <summary>
        /// Gates the SharePoint Online section for callers not in peer-role mode.
        /// </summary>
        public bool ExtendedMenu { get; set; }

        /// <summary>
        /// Single-package overload; wraps the id in an array and forwards every other argument
        /// unchanged.
        /// </summary>
        public OrganizationMenuBuilder(int package, Func<MenuItemModel, MenuItem> createMenuItemFunc,
                                       Func<string, string> localizedStringFunc,
                                       MenuItem organizationMenuRoot, MenuItem exchangeMenuRoot,
                                       bool putBlackBerryInExchange, bool addOrgHome, bool checkAccess,
                                       int currentItemId, bool forPeerRole = false, bool extendedMenu = false) : this(new[] { package }, createMenuItemFunc, localizedStringFunc, organizationMenuRoot, exchangeMenuRoot, putBlackBerryInExchange, addOrgHome, checkAccess, currentItemId, forPeerRole, extendedMenu)
        {
        }

        /// <summary>
        /// Every argument is optional. With all defaults the builder has no package contexts, uses
        /// the simple item factory and shared localization, builds its own organization header and
        /// shows OrganizationHome.
        /// </summary>
        public OrganizationMenuBuilder(int[] packages = null, Func<MenuItemModel, MenuItem> createMenuItemFunc = null,
            Func<string, string> localizedStringFunc = null,
            MenuItem organizationMenuRoot = null, MenuItem exchangeMenuRoot = null,
            bool putBlackBerryInExchange = false, bool addOrgHome = true, bool checkAccess = false,
            int currentItemId = 0, bool forPeerRole = false, bool extendedMenu = false)
        {
            Packages = packages;
            if (Packages != null)
            {
                // Each package id is mapped to its context through PackagesHelper. An empty array
                // gives an empty Cntxs, which makes every group and quota check fail; null does
                // the opposite.
                Cntxs = Packages.Select(PackagesHelper.GetLongCachedPackageContext).ToArray();
            }

            // Null delegates fall back to the local implementations, so the rest of the class
            // invokes both delegates without null checks.
            _createMenuItemFunc = createMenuItemFunc ?? CreateMenuItemSimple;
            _localizedStringFunc = localizedStringFunc ?? GetSharedLocalizedString;
            OrganizationMenuRoot = organizationMenuRoot;
            // Captured here because BindMenu can later reassign OrganizationMenuRoot.
            _organizationMenuRootFromCaller = organizationMenuRoot != null;
            ExchangeMenuRoot = exchangeMenuRoot;
            PutBlackBerryInExchange = putBlackBerryInExchange;
            AddOrgHome = addOrgHome;
            CheckAccess = checkAccess;
            _currentItemId = currentItemId;
            _forPeerRole = forPeerRole;
            // ShortMenu has a private setter and starts false here.
            ShortMenu = false;
            ExtendedMenu = extendedMenu;
        }

        /// <summary>
        /// Adds sections to items in a fixed order. The order matters: PrepareBlackBerryMenuRoot
        /// reads the ExchangeMenuRoot set by the Exchange steps, and the Exchange Online step runs
        /// after the on-premises one, so its header wins when both apply.
        /// </summary>
        public void BindMenu(MenuItemCollection items)
        {
            // selectedItem and defaultCtl are cleared so a choice from an earlier call is not
            // kept; the cookie then seeds the fallback choice.
            selectedItem = null;
            defaultCtl = null;

            var cookie = HttpContext.Current.Request.Cookies[ORGANIZATION_CTL];
            if (cookie != null)
            {
                defaultCtl = cookie.Value;
            }

            try
            {
                // Resolving the general key of PortalUtils.CurrentCtl can throw. Any exception
                // leaves an empty key, which none of this class's item keys equal, so only the
                // cookie can then drive fallback selection.
                currentParentGeneralKey = PortalUtils.GetGeneralESControlKey(PortalUtils.CurrentCtl);
            }
            catch
            {
                currentParentGeneralKey = string.Empty;
            }

            // The organization section runs first, so with a new header on an empty collection it
            // becomes the lone top-level item that PrepareOrganizationMenuRoot checks for
            // emptiness.
            if (GroupsContains("Hosted Organizations"))
            {
                PrepareOrganizationMenuRoot(items);
            }

            // The Azure and Office 365 sections share the MicrosoftOnlineServices group, and each
            // runs its own tenant checks.
            if (GroupsContains("MicrosoftOnlineServices"))
            {
                PrepareAzureMenuRoot(items);
            }

            if (GroupsContains("MicrosoftOnlineServices"))
            {
                PrepareOffice365MenuRoot(items);
            }

            if (GroupsContains("Exchange"))
            {
                PrepareExchangeMenuRoot(items);
            }

            // Online services also need the Microsoft Online offer check, which passes when there
            // are no package contexts.
            if (GroupsContains("MicrosoftOnlineServices") && CheckMosOfferResourceGroup("ExchangeOnline"))
            {
                PrepareExchangeOnlineMenuRoot(items);
            }

            // Must run after the Exchange steps, since the BlackBerry pages may be appended to
            // ExchangeMenuRoot.
            if (GroupsContains("BlackBerry"))
            {
                PrepareBlackBerryMenuRoot(items);
            }

            if (GroupsContains("Sharepoint  Server"))
            {
                PrepareSharePointMenuRoot(items);
            }

            if (GroupsContains("Sharepoint Enterprise Server"))
            {
                PrepareSharePointEnterpriseMenuRoot(items);
            }

            if (GroupsContains("MicrosoftOnlineServices") && CheckMosOfferResourceGroup("SharePointOnline"))
            {
                PrepareSharePointOnlineMenuRoot(items);
            }

            // The CRM 2013 group takes precedence, so a package with both groups gets a single CRM
            // section.
            if (GroupsContains("Hosted CRM2013"))
            {
                PrepareCRM2013MenuRoot(items);
            }
            else if (GroupsContains("Hosted CRM"))
            {
                PrepareCRMMenuRoot(items);
            }

            if (GroupsContains("OCS"))
            {
                PrepareOCSMenuRoot(items);
            }

            if (GroupsContains("Lync"))
            {
                PrepareSkypeMenuRoot(items);
            }

            if(GroupsContains("MicrosoftOnlineServices") && CheckMosOfferResourceGroup("SkypeForBusinessOnline"))
            {
                PrepareSkypeOnlineMenuRoot(items);
            }

            if (GroupsContains("EnterpriseStorage"))
            {
                PrepareEnterpriseStorageMenuRoot(items);
            }

            if (GroupsContains("RDS"))
            {
                PrepareRDSMenuRoot(items);
            }

            // The devices and backups sections also depend on the Hosted Organizations group; each
            // adds its header only when its own quotas produce pages.
            if (GroupsContains("Hosted Organizations"))
            {
                PrepareDevicesMenuRoot(items);
            }

            if (GroupsContains("Hosted Organizations"))
            {
                PrepareBackupsMenuRoot(items);
            }
        }

        /// <summary>
        /// Returns true when there are no contexts. Otherwise the organization's O365 settings must
        /// be set up, and the MicrosoftOnline service decides from the offer ids gathered from
        /// quotas.
        /// </summary>
        private bool CheckMosOfferResourceGroup(string resourceGroup)
        {
            if (Cntxs == null || !Cntxs.Any()) return true;
            if (!MosHelper.IsO365SettingsSetUp(_currentItemId)) return false;
            // Offer ids come from quotas named "Mos.O.<offer>" whose allocated and used values are
            // both nonzero. For example, a quota "Mos.O.E3" with allocated 10 and used 4
            // contributes "E3", while one with used 0 is skipped; negative values count as
            // nonzero.
            var offerIds = Cntxs.Where(x => x?.Quotas != null).SelectMany(x => x.Quotas)
                .Where(x => x.Value.QuotaAllocatedValue != 0 && x.Value.QuotaUsedValue != 0 && x.Value.QuotaName.StartsWith("Mos.O."))
                .Select(x => x.Value.QuotaName.Replace("Mos.O.", string.Empty)).ToArray();

            return ES.Services.MicrosoftOnline.CheckMosOfferResourceGroup(resourceGroup, offerIds);
        }

        /// <summary>
        /// Adds the organization header and its pages. If the user found for the current role
        /// exists and fails the HostedSolution.Organizations quota, nothing is added and
        /// OrganizationMenuRoot keeps its previous value.
        /// </summary>
        private void PrepareOrganizationMenuRoot(MenuItemCollection items)
        {
            var accOfLockedUser = false;
            //check account
            var user = UsersHelper.GetUser(_forPeerRole ? PanelSecurity.SelectedUserId : PanelSecurity.EffectiveUserId, false);
            // A missing user does not block the section; only an existing user without the
            // organizations quota does.
            if (user != null)
            {
                if (!this.CheckQuota("HostedSolution.Organizations"))
                {
                    accOfLockedUser = true;
                };
            };

            if (!accOfLockedUser)
            {
                if (ShortMenu)
                {
                    PrepareOrganizationMenu(items, null);
                    return;
                }

                MenuItem organizationMenuRoot;
                // A caller-supplied root is filled in place and never added to items; its
                // placement is left to the caller.
                if (_organizationMenuRootFromCaller)
                {
                    organizationMenuRoot = OrganizationMenuRoot;
                }
                else
                {
                    organizationMenuRoot = new MenuItem(GetLocalizedString("Text.OrganizationGroup"), "", "", null);
                }

                // Headers are grouping labels rather than pages, so they are made unselectable.
                organizationMenuRoot.Selectable = false;

                if (!_organizationMenuRootFromCaller)
                {
                    items.Add(organizationMenuRoot);
                }

                PrepareOrganizationMenu(organizationMenuRoot.ChildItems, items);

                // Drops an empty lone header. Example: items is empty before the call, the new
                // header is added, and every page fails its quota; Count is then 1 with 0
                // children, so the header is removed.
                if (items.Count == 1 && items[0].ChildItems.Count == 0)
                {
                    items.RemoveAt(0);
                }

                // Records the header that was filled, whether caller-supplied or new.
                OrganizationMenuRoot = organizationMenuRoot;
            }
        }

        /// <summary>
        /// Gates each organization page on its own quota. With no contexts every quota check
        /// passes, so only AddOrgHome, the role and CheckAccess limit the list.
        /// </summary>
        private void PrepareOrganizationMenu(MenuItemCollection items, MenuItemCollection orgItems)
        {
            // Looked up once because both Users and SendUsersReport depend on it.
            var hasUsersQuota = CheckQuota("HostedSolution.Users");

            if (hasUsersQuota)
            {
                AddIfAllowed(items, CreateMenuItem("Users", "users", "Icons/hosted_organization/active_users_48.png"));
            }

            if (CheckQuota("HostedSolution.DeletedUsers"))
            {
                AddIfAllowed(items, CreateMenuItem("DeletedUsers", "deleted_users", "Icons/hosted_organization/deleted_users_48.png"));
            }

            // Organizations is built with addItemToUrl false. Like GeneralSettings and
            // PasswordPolicy, it has no quota gate.
            AddIfAllowed(items, CreateMenuItem("Organizations", "organizations", "Icons/hosted_organization/organizations_48.png", false));
            AddIfAllowed(items, CreateMenuItem("GeneralSettings", "organization_settings_general_settings", "Icons/hosted_organization/general_settings_48.png"));

            if (AddOrgHome)
            {
                AddIfAllowed(items, CreateMenuItem("OrganizationHome", "organization_home", "Icons/hosted_organization/organisation_statistics_48.png"));
            }

            if (hasUsersQuota)
            {
                AddIfAllowed(items, CreateMenuItem("SendUsersReport", "users_report", "Icons/hosted_organization/send_users_report_48.png"));
            }

            if (CheckQuota("HostedSolution.AdSyncUsers"))
            {
                AddIfAllowed(items, CreateMenuItem("DevicesRemoteUsers", "devices_remote_users", "Icons/hosted_organization/ad_sync_users_48.png"));
            }

            if (CheckQuota("HostedSolution.SecurityGroups"))
            {
                AddIfAllowed(items, CreateMenuItem("SecurityGroups", "secur_groups", "Icons/hosted_organization/groups_48.png"));
            }

            AddIfAllowed(items, CreateMenuItem("PasswordPolicy", "organization_settings_password_settings", "Icons/hosted_organization/password_policy_48.png"));

            if (CheckQuota("HostedSolution.Locations"))
            {
                AddIfAllowed(items, CreateMenuItem("Locations", "locations", "Icons/hosted_organization/locations_48.png"));
                AddIfAllowed(items, CreateMenuItem("AllLocationsIPAddresses", "all_locations_ip_addresses", "Icons/hosted_organization/locations_48.png"));
            }

            // DomainNames and ExchangeDomainNames are mutually exclusive on the
            // Exchange2007.Mailboxes quota; the plain domains page also needs a non-peer role and
            // the domains quota. With no contexts the mailbox check is true, so only
            // ExchangeDomainNames appears.
            if (!CheckQuota("Exchange2007.Mailboxes") && !_forPeerRole && CheckQuota("HostedSolution.Domains"))
            {
                AddIfAllowed(items, CreateMenuItem("DomainNames", "org_domains", "Icons/hosted_organization/domains_48.png"));
            }

            if (CheckQuota("Exchange2007.Mailboxes"))
            {
                AddIfAllowed(items, CreateMenuItem("ExchangeDomainNames", "domains", "Icons/hosted_organization/domains_48.png"));
            }

            // Peer role only. No icon is passed, so CreateMenuItemSimple would fall back to its
            // default icon.
            if (_forPeerRole && CheckQuota("Bot.*"))
            {
                AddIfAllowed(items, CreateMenuItem("BotSettings", "bot_settings"));
            }
        }

        /// <summary>
        /// Builds the Azure header and adds it only when PrepareAzureMenu produced at least one
        /// page.
        /// </summary>
        private void PrepareAzureMenuRoot(MenuItemCollection items)
        {
            if (ShortMenu)
            {
                PrepareAzureMenu(items);
                return;
            }

            var azureRoot = new MenuItem(GetLocalizedString("Text.AzureGroup"), "", "", null) { Selectable = false };
            PrepareAzureMenu(azureRoot.ChildItems);

            if (azureRoot.ChildItems.Count > 0)
            {
                items.Add(azureRoot);
            }
        }

        /// <summary>
        /// Reads the tenant and the Azure subscription from the organization's O365 settings; a
        /// failed service call is treated as having no settings.
        /// </summary>
        private void PrepareAzureMenu(MenuItemCollection azureItems)
        {
            Guid? tenant = null;
            string azureSubscriptionId = null;
            try
            {
                var settings = ES.Services.Organizations.GetOrganizationO365Settings(_currentItemId);
                tenant = settings?.TenantId;
                azureSubscriptionId = settings?.OrganizationAzureSettings?.SubscriptionId;
            }
            catch
            {
                // do nothing
            }

            // Without a tenant, a non-peer user gets only the settings page, without a status
            // icon, and nothing else.
            if (tenant == null && !_forPeerRole)
            {
                AddIfAllowed(azureItems, CreateMenuItem("O365Settings", "organization_settings_o365_settings", "Icons/azure_48.png"));
                return;
            }

            // Example: with a tenant, no subscription and no peer role, the pages are O365Settings
            // with its status icon and GuestUsers only.
            AddIfAllowed(azureItems, CreateMenuItem("O365Settings", "organization_settings_o365_settings", "Icons/azure_48.png", statusIcon: "Tenant Admin Credentials"));

            // The dashboard and log-analytics pages need the subscription or peer role plus their
            // quotas, and are nested so log analytics never appears without the dashboard.
            // AzureAlerts needs only the subscription or peer role.
            if(_forPeerRole || !string.IsNullOrEmpty(azureSubscriptionId))
            {
                if (_forPeerRole || CheckQuota("Mos.EnableAzureSubscriptions"))
                {
                    AddIfAllowed(azureItems, CreateMenuItem("AzureDashboard", "organization_azure_dashboard", "Icons/azure_48.png", statusIcon: "Azure budget status"));

                    if (_forPeerRole || CheckQuota("Mos.EnableAzureLogAnalytics"))
                    {
                        AddIfAllowed(azureItems, CreateMenuItem("AzureOMSWorkspace", "organization_azure_omsworkspace_settings", "Icons/azure_oms_48.png"));
                    }
                }

                AddIfAllowed(azureItems, CreateMenuItem("AzureAlerts", "edit_settings_azure_alerts", "Icons/azure_48.png"));
            }

            // Shown whenever a tenant exists or in peer-role mode.
            AddIfAllowed(azureItems, CreateMenuItem("GuestUsers", "organization_azure_guest_users", "Icons/domains_48.png"));
        }

        /// <summary>
        /// Builds the Office 365 header and adds it only when it received pages.
        /// </summary>
        private void PrepareOffice365MenuRoot(MenuItemCollection items)
        {
            if (ShortMenu)
            {
                PrepareOffice365Menu(items);
                return;
            }

            var o365Root = new MenuItem(GetLocalizedString("Text.o365"), "", "", null) { Selectable = false };
            PrepareOffice365Menu(o365Root.ChildItems);

            if (o365Root.ChildItems.Count > 0)
            {
                items.Add(o365Root);
            }
        }

        /// <summary>
        /// Fetches the tenant the same way as the Azure menu, then adds the health, licences and
        /// OneDrive pages.
        /// </summary>
        private void PrepareOffice365Menu(MenuItemCollection o365Items)
        {
            Guid? tenant = null;
            try
            {
                tenant = ES.Services.Organizations.GetOrganizationO365Settings(_currentItemId)?.TenantId;
            }
            catch
            {
                // do nothing
            }

            try
            {
                // With no contexts the pages appear even without a tenant. The surrounding catch
                // keeps a failure from escaping and leaves whatever pages had already been added.
                if (_forPeerRole || Cntxs == null || tenant != null)
                {
                    AddIfAllowed(o365Items, CreateMenuItem("O365Health", "organization_o365_health", "Icons/o365_48.png", statusIcon: "Health status"));
                    AddIfAllowed(o365Items, CreateMenuItem("O365Licenses", "organization_o365_licenses", "Icons/o365_48.png"));
                    AddIfAllowed(o365Items, CreateMenuItem("OneDriveUsage", "onedrive_usage", "Icons/onedrive_48.png"));
                }
            }
            catch{}
        }

        private void PrepareSharePointOnlineMenuRoot(MenuItemCollection items)
        {
            // Callers not in peer-role mode see this section only when ExtendedMenu is set.
            if (_forPeerRole || ExtendedMenu)
            {
                if (ShortMenu)
                {
                    PrepareSharePointOnlineMenu(items);
                    return;
                }

                var sharepointsOnlineRoot = new MenuItem(GetLocalizedString("Text.SharePointOnline"), "", "", null) { Selectable = false };
                PrepareSharePointOnlineMenu(sharepointsOnlineRoot.ChildItems);

                if (sharepointsOnlineRoot.ChildItems.Count > 0)
                {
                    items.Add(sharepointsOnlineRoot);
                }
            }
        }

        private void PrepareSharePointOnlineMenu(MenuItemCollection items)
        {
            Guid? tenant = null;
            try
            {
                tenant = ES.Services.Organizations.GetOrganizationO365Settings(_currentItemId)?.TenantId;
            }
            catch
            {
                // do nothing
            }

            // Outside peer-role mode the pages need a tenant.
            if (_forPeerRole || tenant != null)
            {
                AddIfAllowed(items, CreateMenuItem("SharePointOnlineCollections", "sharepoint_online_sitecollections", "Icons/sharepoint_48.png", statusIcon: "SharePoint Online"));
                AddIfAllowed(items, CreateMenuItem("SharePointOnlineStorageUsing", "sharepoint_online_storage_usage", "Icons/sharepoint_48.png"));
            }
        }

        private void PrepareSkypeOnlineMenuRoot(MenuItemCollection items)
        {
            if (ShortMenu)
            {
                PrepareSkypeOnlineMenu(items);
                return;
            }

            var skypeRoot = new MenuItem(GetLocalizedString("Text.SkypeOnlineGroup"), "", "", null) { Selectable = false };
            PrepareSkypeOnlineMenu(skypeRoot.ChildItems);

            if (skypeRoot.ChildItems.Count > 0)
            {
                items.Add(skypeRoot);
            }
        }

        /// <summary>
        /// These pages have no quota or tenant gate here; only CheckAccess can drop them.
        /// </summary>
        private void PrepareSkypeOnlineMenu(MenuItemCollection items)
        {
            AddIfAllowed(items, CreateMenuItem("SkypeOnlineUsers", "skype_online_users", "Icons/skype_users_48.png"));
            AddIfAllowed(items, CreateMenuItem("SkypeOnlineUserPlans", "skype_online_userplans", "Icons/skype_userplans_48.png"));

            AddIfAllowed(items, CreateMenuItem("FederationDomains", "federation_domains", "Icons/skype_userplans_48.png"));
        }

        /// <summary>
        /// Builds the Exchange Online header and, unless ShortMenu is set, records it as
        /// ExchangeMenuRoot even when no page passed and the header was not added.
        /// </summary>
        private void PrepareExchangeOnlineMenuRoot(MenuItemCollection items)
        {
            var accOfLockedUser = false;
            UsersHelper.GetUser(PanelSecurity.EffectiveUserId, false);

            if (ShortMenu)
            {
                PrepareExchangeOnlineMenu(items, accOfLockedUser);
                return;
            }

            var exchangeRoot = new MenuItem(GetLocalizedString("Text.ExchangeOnlineGroup"), "", "", null) { Selectable = false };
            PrepareExchangeOnlineMenu(exchangeRoot.ChildItems, accOfLockedUser);

            if (exchangeRoot.ChildItems.Count > 0)
            {
                items.Add(exchangeRoot);
            }

            ExchangeMenuRoot = exchangeRoot;
        }

        /// <summary>
        /// Pages carry no quota gates; the section as a whole is gated in BindMenu by the group and
        /// offer checks.
        /// </summary>
        private void PrepareExchangeOnlineMenu(MenuItemCollection items, bool hideItems)
        {
            AddIfAllowed(items, CreateMenuItem("Mailboxes", "eo_mailboxes", "Icons/o365_48.png"));
            AddIfAllowed(items, CreateMenuItem("Contacts", "eo_contacts", "Icons/o365_48.png"));
            AddIfAllowed(items, CreateMenuItem("DistributionLists", "eo_dlists", "Icons/o365_48.png"));
            AddIfAllowed(items, CreateMenuItem("DynamicDistributionLists", "eo_dynamic_distribution_lists", "Icons/o365_48.png"));
            AddIfAllowed(items, CreateMenuItem("JournalingRules", "eo_journaling_rules", "Icons/tool_48.png"));
            AddIfAllowed(items, CreateMenuItem("ExchangeOnlineMailboxRules", "exchangeonlinemailboxrules", "Icons/mailboxrule_48.png"));
            AddIfAllowed(items, CreateMenuItem("ExchangeOnlineTransportRules", "eo_transport_rules", "Icons/mailboxrule_48.png"));
            AddIfAllowed(items, CreateMenuItem("RetentionPolicy", "eo_retention_policy", "Icons/retentionpolicy_48.png"));
            AddIfAllowed(items, CreateMenuItem("RetentionPolicyTag", "eo_retention_policy_tags", "Icons/retentionpolicytag_48.png"));
            AddIfAllowed(items, CreateMenuItem("StorageUsage", "eo_storage_usage", "Icons/storage_usages_48.png"));
            AddIfAllowed(items, CreateMenuItem("EmailSignatureManagement", "email_signature_management", "Icons/mailboxrule_48.png"));
        }

        /// <summary>
        /// Restricts the Exchange section for end users on consumer plans: a user with role User
        /// under the Exchange2007.IsConsumer quota gets hideItems set.
        /// </summary>
        private void PrepareExchangeMenuRoot(MenuItemCollection items)
        {
            var accOfLockedUser = false;
            var user = UsersHelper.GetUser(_forPeerRole ? PanelSecurity.SelectedUserId : PanelSecurity.EffectiveUserId, false);

            if (user != null && user.Role == UserRole.User && CheckQuota("Exchange2007.IsConsumer"))
            {
                accOfLockedUser = true;
            }

            if (ShortMenu)
            {
                PrepareExchangeMenu(items, accOfLockedUser);
                return;
            }

            var exchangeRoot = new MenuItem(GetLocalizedString("Text.ExchangeGroup"), "", "", null) { Selectable = false };
            PrepareExchangeMenu(exchangeRoot.ChildItems, accOfLockedUser);

            if (exchangeRoot.ChildItems.Count > 0)
            {
                items.Add(exchangeRoot);
            }

            // Recorded even when the header got no pages; a later Exchange Online step replaces
            // it.
            ExchangeMenuRoot = exchangeRoot;
        }

        /// <summary>
        /// hideItems removes the administration pages (policies, plans, rules, retention, storage,
        /// disclaimers, signatures) and leaves the object lists.
        /// </summary>
        private void PrepareExchangeMenu(MenuItemCollection items, bool hideItems)
        {
            if (CheckQuota("Exchange2007.Mailboxes"))
            {
                AddIfAllowed(items, CreateMenuItem("Mailboxes", "mailboxes", "Icons/exchange/mailboxes_48.png"));

                // For a restricted peer-role user, the Users page is added without the role check.
                // CreateMenuItem reads CheckAccess, so it is switched off for this one call and
                // then restored.
                if (hideItems && _forPeerRole)
                {
                    var checkAccess = CheckAccess;
                    CheckAccess = false;
                    AddIfAllowed(items, CreateMenuItem("Users", "users", "Icons/user_48.png"));
                    CheckAccess = checkAccess;
                }
            }

            if (CheckQuota("Exchange2007.Contacts"))
            {
                AddIfAllowed(items, CreateMenuItem("Contacts", "contacts", "Icons/exchange/contacts_48.png"));
            }

            if (CheckQuota("Exchange2007.DistributionLists"))
            {
                AddIfAllowed(items, CreateMenuItem("DistributionLists", "dlists", "Icons/exchange/distribution_lists_48.png"));
            }

            if (CheckQuota("Exchange2013.DynamicDistributionLists"))
            {
                AddIfAllowed(items, CreateMenuItem("DynamicDistributionLists", "dynamic_distribution_lists", "Icons/exchange/dynamic_distribution_lists_48.png"));
            }

            if (CheckQuota("Exchange2013.JournalingRulesUsers"))
            {
                AddIfAllowed(items, CreateMenuItem("JournalingRules", "jrules", "Icons/exchange/journaling_rules_48.png"));
            }

            if(CheckQuota("Exchange2007.PublicFolders"))
            {
                AddIfAllowed(items, CreateMenuItem("PublicFolders", "public_folders", "Icons/exchange/public_folders_48.png"));
            }

            if (!hideItems && CheckQuota("Exchange2007.ActiveSyncAllowed"))
            {
                AddIfAllowed(items, CreateMenuItem("ActiveSyncPolicy", "activesync_policy", "Icons/exchange/activesync_policy_48.png"));
            }

            if (!hideItems && CheckQuota("Exchange2007.Mailboxes"))
            {
                AddIfAllowed(items, CreateMenuItem("MailboxPlans", "mailboxplans", "Icons/exchange/mailbox_plans_48.png"));
            }

            if (!hideItems && CheckQuota("Exchange2013.MailboxRulesCount"))
            {
                AddIfAllowed(items, CreateMenuItem("ExchangeMailboxRules", "exchangemailboxrules", "Icons/exchange/mailbox_rules_48.png"));
            }

            if (!hideItems && CheckQuota("Exchange2013.TransportRules"))
            {
                AddIfAllowed(items, CreateMenuItem("ExchangeTransportRules", "transport_rules", "Icons/exchange/mailbox_rules_48.png"));
            }

            // Both retention pages share the same quota, so they appear together.
            if (!hideItems && CheckQuota("Exchange2013.AllowRetentionPolicy"))
            {
                AddIfAllowed(items, CreateMenuItem("RetentionPolicy", "retentionpolicy", "Icons/exchange/retention_policy_48.png"));
            }

            if (!hideItems && CheckQuota("Exchange2013.AllowRetentionPolicy"))
            {
                AddIfAllowed(items, CreateMenuItem("RetentionPolicyTag", "retentionpolicytag", "Icons/exchange/retention_policy_tag_48.png"));
            }

            if (!hideItems && CheckQuota("Exchange2007.Mailboxes"))
            {
                AddIfAllowed(items, CreateMenuItem("StorageUsage", "storage_usage", "Icons/exchange/storage_usage_48.png"));
            }

            if (!hideItems && CheckQuota("Exchange2007.DisclaimersAllowed"))
            {
                AddIfAllowed(items, CreateMenuItem("Disclaimers", "disclaimers", "Icons/exchange/disclaimers_48.png"));
            }

            if (!hideItems && CheckQuota("Exchange2007.Mailboxes"))
            {
                AddIfAllowed(items, CreateMenuItem("EmailSignatureManagement", "email_signature_management", "Icons/exchange/signature_management_48.png"));
            }
        }

        /// <summary>
        /// Builds the CRM header with three fixed pages; BindMenu picks this only when the CRM 2013
        /// group is absent.
        /// </summary>
        private void PrepareCRMMenuRoot(MenuItemCollection items)
        {
            if (ShortMenu)
            {
                PrepareCRMMenu(items);
                return;
            }

            var crmRoot = new MenuItem(GetLocalizedString("Text.CRMGroup"), "", "", null) { Selectable = false };
            PrepareCRMMenu(crmRoot.ChildItems);

            if (crmRoot.ChildItems.Count > 0)
            {
                items.Add(crmRoot);
            }
        }

        private void PrepareCRMMenu(MenuItemCollection items)
        {
            AddIfAllowed(items, CreateMenuItem("CRMOrganization", "CRMOrganizationDetails", "Icons/crm_orgs_48.png"));
            AddIfAllowed(items, CreateMenuItem("CRMUsers", "CRMUsers", "Icons/crm_users_48.png"));
            AddIfAllowed(items, CreateMenuItem("StorageLimits", "crm_storage_settings", "Icons/crm_storage_settings_48.png"));
        }

        /// <summary>
        /// Same three pages as the older CRM section, under a different header text.
        /// </summary>
        private void PrepareCRM2013MenuRoot(MenuItemCollection items)
        {
            if (ShortMenu)
            {
                PrepareCRM2013Menu(items);
                return;
            }

            var crmRoot = new MenuItem(GetLocalizedString("Text.CRM2013Group"), "", "", null) { Selectable = false };
            PrepareCRM2013Menu(crmRoot.ChildItems);

            if (crmRoot.ChildItems.Count > 0)
            {
                items.Add(crmRoot);
            }
        }

        private void PrepareCRM2013Menu(MenuItemCollection items)
        {
            AddIfAllowed(items, CreateMenuItem("CRMOrganization", "CRMOrganizationDetails", "Icons/crm_orgs_48.png"));
            AddIfAllowed(items, CreateMenuItem("CRMUsers", "CRMUsers", "Icons/crm_users_48.png"));
            AddIfAllowed(items, CreateMenuItem("StorageLimits", "crm_storage_settings", "Icons/crm_storage_settings_48.png"));
        }

        private void PrepareBlackBerryMenuRoot(MenuItemCollection items)
        {
            if (ShortMenu)
            {
                PrepareBlackBerryMenu(items);
                return;
            }

            MenuItem bbRoot;
            var separateGroup = true;

            // When BlackBerry goes into Exchange and an Exchange header exists, the pages are
            // appended to that header and nothing new is added to items; otherwise a separate
            // header is built.
            if (PutBlackBerryInExchange && ExchangeMenuRoot != null)
            {
                bbRoot = ExchangeMenuRoot;
                separateGroup = false;
            }
            else
            {
                bbRoot = new MenuItem(GetLocalizedString("Text.BlackBerryGroup"), "", "", null);
            }

            // Also applied to a borrowed Exchange header.
            bbRoot.Selectable = false;
            PrepareBlackBerryMenu(bbRoot.ChildItems);

            // A borrowed header is never re-added; a new one is added only when it received pages.
            separateGroup = separateGroup && bbRoot.ChildItems.Count > 0;
            if (separateGroup)
            {
                items.Add(bbRoot);
            }
        }

        private void PrepareBlackBerryMenu(MenuItemCollection items)
        {
            this.AddIfAllowed(items, this.CreateMenuItem("BlackBerryUsers", "blackberry_users", "Icons/blackberry_users_48.png"));
        }

        private void PrepareSharePointMenuRoot(MenuItemCollection items)
        {
            if (ShortMenu)
            {
                PrepareSharePointMenu(items);
                return;
            }

            var spRoot = new MenuItem(GetLocalizedString("Text.SharePointServerGroup"), "", "", null) { Selectable = false };
            PrepareSharePointMenu(spRoot.ChildItems);

            if (spRoot.ChildItems.Count > 0)
            {
                items.Add(spRoot);
            }
        }

        private void PrepareSharePointMenu(MenuItemCollection items)
        {
            AddIfAllowed(items, CreateMenuItem("SiteCollections", "sharepoint_sitecollections", "Icons/sharepoint_sitecollections_48.png"));
            AddIfAllowed(items, CreateMenuItem("StorageUsage", "sharepoint_storage_usage", "Icons/sharepoint_storage_usage_48.png"));
            AddIfAllowed(items, CreateMenuItem("StorageLimits", "sharepoint_storage_settings", "Icons/sharepoint_storage_settings_48.png"));
        }

        private void PrepareSharePointEnterpriseMenuRoot(MenuItemCollection items)
        {
            if (ShortMenu)
            {
                PrepareSharePointEnterpriseMenu(items);
                return;
            }

            var spRoot = new MenuItem(GetLocalizedString("Text.SharePointEnterpriseServerGroup"), "", "", null) { Selectable = false };
            PrepareSharePointEnterpriseMenu(spRoot.ChildItems);

            if (spRoot.ChildItems.Count > 0)
            {
                items.Add(spRoot);
            }
        }

        private void PrepareSharePointEnterpriseMenu(MenuItemCollection items)
        {
            AddIfAllowed(items, CreateMenuItem("SiteCollections", "sharepoint_enterprise_sitecollections", "Icons/sharepoint_sitecollections_48.png"));
            AddIfAllowed(items, CreateMenuItem("StorageUsage", "sharepoint_enterprise_storage_usage", "Icons/sharepoint_storage_usage_48.png"));
            AddIfAllowed(items, CreateMenuItem("StorageLimits", "sharepoint_enterprise_storage_settings", "Icons/sharepoint_storage_settings_48.png"));
        }

        private void PrepareOCSMenuRoot(MenuItemCollection items)
        {
            if (ShortMenu)
            {
                PrepareOCSMenu(items);
                return;
            }

            var ocsRoot = new MenuItem(GetLocalizedString("Text.OCSGroup"), "", "", null) { Selectable = false };
            PrepareOCSMenu(ocsRoot.ChildItems);

            if (ocsRoot.ChildItems.Count > 0)
            {
                items.Add(ocsRoot);
            }
        }

        private void PrepareOCSMenu(MenuItemCollection items)
        {
            AddIfAllowed(items, CreateMenuItem("OCSUsers", "ocs_users"));
        }

        /// <summary>
        /// The header text and icons depend on the Skype version of the first package context that
        /// has the Lync group.
        /// </summary>
        private void PrepareSkypeMenuRoot(MenuItemCollection items)
        {
            
            int skypeVersion = 0;
            try
            {
                // With no contexts the version stays 0.
                if (this.Cntxs != null)
                {
                    // First throws when no context has the group. That and any failure of the
                    // version lookup are swallowed, leaving version 0.
                    var skypeContext =
                        this.Cntxs.First(c => c?.Groups != null && c.Groups.ContainsKey("Lync"));
                    skypeVersion = SkypeHelper.GetSkypeVersion(skypeContext.Package.PackageId);
                }
            }
            catch
            {
                // no actions
            }

            if (ShortMenu)
            {
                PrepareSkypeMenu(items, skypeVersion);
                return;
            }

            // A version below 6 uses the Lync header text; for example, version 0 gives
            // "Text.LyncGroup" and version 6 gives "Text.SkypeGroup".
            var skypeRoot = new MenuItem(GetLocalizedString(skypeVersion < 6 ? "Text.LyncGroup" : "Text.SkypeGroup"), "", "", null) { Selectable = false };
            PrepareSkypeMenu(skypeRoot.ChildItems, skypeVersion);

            if (skypeRoot.ChildItems.Count > 0)
            {
                items.Add(skypeRoot);
            }
        }

        private void PrepareSkypeMenu(MenuItemCollection items, int version)
        {
            bool isSkype6 = version >= 6;

            // Example: version 5 builds "Icons/lync_users_48.png" and version 6 builds
            // "Icons/skype_users_48.png".
            var iconPath = isSkype6 ? "Icons/skype" : "Icons/lync";
            AddIfAllowed(items, CreateMenuItem("LyncUsers", "lync_users", $"{iconPath}_users_48.png"));
            AddIfAllowed(items, CreateMenuItem("LyncUserPlans", "lync_userplans", $"{iconPath}_userplans_48.png"));

            if (CheckQuota("Lync.Federation"))
            {
                AddIfAllowed(items, CreateMenuItem("LyncFederationDomains", "lync_federationdomains", $"{iconPath}_federationdomains_48.png"));
            }

            if (CheckQuota("Lync.PhoneNumbers"))
            {
                AddIfAllowed(items, CreateMenuItem("LyncPhoneNumbers", "lync_phonenumbers", $"{iconPath}_phonenumbers_48.png"));
            }

            if (CheckQuota("Skype.Groups"))
            {
                AddIfAllowed(items, CreateMenuItem("SkypeGroups", "skype_groups", $"{iconPath}_groups_48.png"));
            }

            // Queues and workflows are offered only for version 6 and above, each behind its own
            // quota.
            if (isSkype6)
            {
                if (CheckQuota("Skype.Queues"))
                {
                    AddIfAllowed(items, CreateMenuItem("SkypeQueues", "skype_queues", $"{iconPath}_queues_48.png"));
                }

                if (CheckQuota("Skype.Workflows"))
                {
                    AddIfAllowed(items, CreateMenuItem("SkypeWorkflows", "skype_workflows", $"{iconPath}_workflows_48.png"));
                }
            }
        }

        private void PrepareEnterpriseStorageMenuRoot(MenuItemCollection items)
        {
            if (ShortMenu)
            {
                PrepareEnterpriseStorageMenu(items);
                return;
            }

            var enterpriseStorageRoot = new MenuItem(GetLocalizedString("Text.EnterpriseStorageGroup"), "", "", null) { Selectable = false };
            PrepareEnterpriseStorageMenu(enterpriseStorageRoot.ChildItems);

            if (enterpriseStorageRoot.ChildItems.Count > 0)
            {
                items.Add(enterpriseStorageRoot);
            }
        }

        /// <summary>
        /// The three folder pages have no quota gate; drive maps need their own quota.
        /// </summary>
        private void PrepareEnterpriseStorageMenu(MenuItemCollection items)
        {
            AddIfAllowed(items, CreateMenuItem("EnterpriseStorageFolders", "enterprisestorage_folders", "Icons/cloud_folders/shared_folders_48.png"));
            AddIfAllowed(items, CreateMenuItem("EnterpriseStoragePersonalFolders", "enterprisestorage_personal_folders", "Icons/cloud_folders/personal_folders_48.png"));
            AddIfAllowed(items, CreateMenuItem("EnterpriseStorageDashboard", "enterprisestorage_dashboard", "Icons/cloud_folders/dashboard_48.png"));

            if(CheckQuota("EnterpriseStorage.DriveMaps"))
            {
                AddIfAllowed(items, CreateMenuItem("EnterpriseStorageDriveMaps", "enterprisestorage_drive_maps", "Icons/cloud_folders/drive_maps_48.png"));
            }
        }

        /// <summary>
        /// Builds the RDS header and adds it only when it received pages.
        /// </summary>
        private void PrepareRDSMenuRoot(MenuItemCollection items)
        {
            if (ShortMenu)
            {
                PrepareRDSMenu(items);
                return;
            }

            var spRoot = new MenuItem(GetLocalizedString("Text.RDSGroup"), "", "", null) { Selectable = false };
            PrepareRDSMenu(spRoot.ChildItems);

            if (spRoot.ChildItems.Count > 0)
            {
                items.Add(spRoot);
            }
        }

        /// <summary>
        /// Builds the devices header and adds it only when the devices quota produced pages.
        /// </summary>
        private void PrepareDevicesMenuRoot(MenuItemCollection items)
        {
            if (ShortMenu)
            {
                PrepareDevicesMenu(items);
                return;
            }

            var spRoot = new MenuItem(GetLocalizedString("Text.DevicesGroup"), "", "", null) { Selectable = false };
            PrepareDevicesMenu(spRoot.ChildItems);

            if (spRoot.ChildItems.Count > 0)
            {
                items.Add(spRoot);
            }
        }

        private void PrepareDevicesMenu(MenuItemCollection items)
        {
            // All three device pages share the HostedSolution.Devices quota.
            if (CheckQuota("HostedSolution.Devices"))
            {
                AddIfAllowed(items, CreateMenuItem("Devices", "devices", "Icons/devices/devices_48.png"));
                AddIfAllowed(items, CreateMenuItem("DevicesSettings", "devices_settings", "Icons/devices/devices_settings_48.png"));
                AddIfAllowed(items, CreateMenuItem("DevicesMap", "devices_map", "Icons/devices/devices_map_48.png"));
            }
        }

        /// <summary>
        /// Builds the backups header and adds it only when the backup quotas produced pages.
        /// </summary>
        private void PrepareBackupsMenuRoot(MenuItemCollection items)
        {
            if (ShortMenu)
            {
                PrepareBackupsMenu(items);
                return;
            }

            var spRoot = new MenuItem(GetLocalizedString("Text.BackupsGroup"), "", "", null) { Selectable = false };
            PrepareBackupsMenu(spRoot.ChildItems);

            if (spRoot.ChildItems.Count > 0)
            {
                items.Add(spRoot);
            }
        }

        private void PrepareBackupsMenu(MenuItemCollection items)
        {
            // The backup report needs both the devices quota and the report quota. Policies
            // further need the override quota, so they never appear without the report.
            if (CheckQuota("HostedSolution.Devices") && CheckQuota("HostedSolution.DeviceBackupReportEnabled"))
            {
                AddIfAllowed(items, CreateMenuItem("VeeamBackups", "backup_report", "Icons/backups/veeam_backup_48.png"));

                if(CheckQuota("HostedSolution.DeviceBackupSettingsOverride"))
                {
                    AddIfAllowed(items, CreateMenuItem("VeeamBackupPolicies", "backup_settings", "Icons/backups/veeam_settings_48.png"));
                }
            }
        }

        private void PrepareRDSMenu(MenuItemCollection items)
        {
            AddIfAllowed(items, CreateMenuItem("RDSCollections", "rds_collections", "Icons/rds/collections_48.png"));

            // Uses the logged-in user's role, not the selected or effective user checked
            // elsewhere, so a logged-in plain User never sees the servers page.
            if (CheckQuota("RDS.Servers") && PanelSecurity.LoggedUser.Role != UserRole.User)
            {
                AddIfAllowed(items, CreateMenuItem("RDSServers", "rds_servers", "Icons/rds/servers_48.png"));
            }
        }

        /// <summary>
        /// CreateMenuItem returns null for a denied page, so denied pages drop out here.
        /// </summary>
        private void AddIfAllowed(MenuItemCollection items, MenuItem menuItem)
        {
            if (menuItem != null)
            {
                items.Add(menuItem);
            }
        }

        /// <summary>
        /// Returns null when CheckAccess is on and role access for pidName and key is Deny.
        /// Otherwise it builds the item through the factory and updates the shared selection state.
        /// </summary>
        private MenuItem CreateMenuItem(string text, string key, string icon = null, bool addItemToUrl = true,
            string pidName = PID_SPACE_EXCHANGE_SERVER, string midName = MID_EXCHANGE_SERVER, string statusIcon = "")
        {
            if (CheckAccess && PeerRoleHelper.GetRoleAccess(pidName, key) == RoleAccessType.Deny)
            {
                return null;
            }

            var item = _createMenuItemFunc.Invoke(new MenuItemModel()
            {
                Text = text,
                Key = key,
                Icon = icon,
                AddItemToUrl = addItemToUrl,
                PidName = pidName,
                MidName = midName,
                StatusIcon = statusIcon
            });

            if (item.Selected)
            {
                // The factory marked this item as the current page. It becomes the selection, and
                // its key goes into the OrganizationCtl cookie for a day, so a later request
                // without a direct match can fall back to it.
                selectedItem = item;

                var cookie = new HttpCookie(ORGANIZATION_CTL, key);
                cookie.Expires = DateTime.Now.AddDays(Convert.ToDouble(1));
                HttpContext.Current.Response.Cookies.Add(cookie);
            }
            else
            {
                // Fallback selection runs while nothing is selected or while the selection came
                // from the cookie. A match on the current control key can therefore replace a
                // cookie-based choice, but not the reverse.
                if (selectedItem == null
                    || selectedItemFromCookies == true)
                {
                    if (defaultCtl == key)
                    {
                        selectedItemFromCookies = true;
                    }

                    // A match on the control key clears the cookie flag, which stops later items
                    // from taking the selection.
                    if (key == currentParentGeneralKey)
                    {
                        selectedItemFromCookies = false;
                    }

                    // Example: page id SpaceExchangeServer, cookie "contacts", control key
                    // "mailboxes". The mailboxes item matches the control key, is selected and
                    // clears the flag, so contacts, built later, is left alone. With an empty
                    // control key, contacts would instead be selected from the cookie.
                    if (PortalUtils.CurrentPageId == pidName)
                    {
                        if (defaultCtl == key || key == currentParentGeneralKey)
                        {
                            item.Selected = true;
                            selectedItem = item;
                        }
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Default factory that uses only Text, Key and Icon. The text comes from the
        /// "Text."-prefixed resource key, the key becomes the item Value, and a missing icon falls
        /// back to the tool icon.
        /// </summary>
        private MenuItem CreateMenuItemSimple(MenuItemModel menuItemModel)
        {
            return new MenuItem
            {
                Text = GetLocalizedString("Text." + menuItemModel.Text),
                Value = menuItemModel.Key,
                ImageUrl = PortalUtils.GetThemedIcon(menuItemModel.Icon ?? "Icons/tool_48.png")
            };
        }

        private string GetLocalizedString(string str)
        {
            return _localizedStringFunc.Invoke(str);
        }

        /// <summary>
        /// Looks the key up in the shared TalleRex resources and returns the key itself when
        /// nothing is found, so a missing resource shows as, for example, "Text.AzureGroup" rather
        /// than blank.
        /// </summary>
        public static string GetSharedLocalizedString(string str)
        {
            string localizedString = PortalUtils.GetSharedLocalizedString("TalleRex", str);
            if (string.IsNullOrEmpty(localizedString))
            {
                localizedString = str;
            }

            return localizedString;
        }

        #region Check Rights

        /// <summary>
        /// True with no contexts; otherwise any one non-null context granting the quota is enough.
        /// An empty Cntxs array makes it false.
        /// </summary>
        private bool CheckQuota(string quota)
        {
            return Cntxs == null || Cntxs.Any(c => c != null && Utils.CheckQouta(quota, c));
        }

        private bool GroupsContains(string resourceGroup)
        {
            // Same rule for resource groups: true with no contexts, otherwise true when any
            // context's Groups contains the name.
            return Cntxs == null || Cntxs.Any(c => c?.Groups != null && c.Groups.ContainsKey(resourceGroup));
        }

        #endregion
    }
}
