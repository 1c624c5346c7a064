/*
 * Builds the list of pages and controls that a peer role can be granted, and works out at request
 * time what access the logged-in peer has to a given page and control. GetModuleGroups assembles
 * that list from fixed definitions, the portal page configuration, the user menu, the space icons
 * and the organization menu. It then marks each entry's Allow flags from a role's stored modules,
 * and CreateModules turns those flags back into modules to store. GetRoleAccess and the IsXOrAdmin
 * checks read the peer's stored modules and the grantable list through two HttpContext cache
 * entries. Both entries expire 30 minutes after insertion, and ResetCache clears both kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Logic;
using TalleRex.Portal.Code.Models.PeerRoles;
using TalleRex.WebPortal;

namespace TalleRex.Portal.Code.Helpers
{
    /// <summary>
    /// Holds no instance state. Everything shared across requests lives in the ASP.NET cache under
    /// the two key prefixes below, and ResetCache finds entries by those prefixes.
    /// </summary>
    public static class PeerRoleHelper
    {
        #region Constants

        /// <summary>
        /// Minutes a cache entry lives. Expiry is absolute, counted from insertion, because sliding
        /// expiration is turned off.
        /// </summary>
        private const int PEERINFO_CACHE_TIMEOUT = 30;

        /// <summary>
        /// Prefix for the cached grantable list, suffixed with the selected user's id because the
        /// list depends on that user's packages and role.
        /// </summary>
        private const string PeerInfoModulesKey = "CachedPeerInfo_";
        /// <summary>
        /// Prefix for the cached stored modules, suffixed with the peer role id, so every user
        /// sharing a role reads the same entry.
        /// </summary>
        private const string PeerRoleModulesKey = "CachedPeerModules_";

        #endregion

        #region Public methods

        /// <summary>
        /// Returns module groups
        /// </summary>
        /// <returns>Module groups</returns>
        public static List<PeerRoleModuleGroupModel> GetModuleGroups(int peerRoleId = 0)
        {
            // Built fresh rather than taken from the cache, because FillAccessAllows writes Allow
            // flags onto the module objects. Filling cached objects would leak one role's flags
            // into every later lookup that shares them.
            var moduleGroups = GetModuleGroupsList();
            // Allow Methods Changes
            FillAccessAllows(peerRoleId, moduleGroups);
            return moduleGroups;
        }

        /// <summary>
        /// Appends groups in a fixed order. The configuration, quota/addon and DNS groups appear
        /// only when GetPackages returns null. Space icons are filtered by the packages when a list
        /// is returned.
        /// </summary>
        private static List<PeerRoleModuleGroupModel> GetModuleGroupsList()
        {
            // Null when no user is selected or the selected user's RoleId is 1 or 2. Otherwise it
            // holds the ids of that user's packages, possibly an empty list.
            var packages = GetPackages();

            var result = new List<PeerRoleModuleGroupModel>();

            result.AddRange(GetAccountMenuItems());
            result.Add(CreatePeersGroup());
            if (packages == null)
            {
                result.Add(GetConfigurationMenu());
            }

            result.Add(GetReportingMenu());

            if (packages == null)
            {
                result.Add(CreateQuotaAddonGroup());
            }

            // With a package list, icons are kept only when some package's context has their
            // resource group. With null, no such filter applies.
            result.AddRange(GetSpaceIconsGroups(packages));

            result.AddRange(GetOrganizationGroups(packages));

            // The device, subscription and peer groups come from fixed definitions and are added
            // whatever the packages are.
            result.Add(CreateDevicesFunctionsGroup());

            result.Add(CreateSubscriptionsFunctionsGroup());

            if (packages == null)
            {
                result.Add(CreateDnsGroup());
            }

            return result;
        }

        /// <summary>
        /// Cached copy of the grantable list, read by GetRoleAccess. The returned objects are
        /// shared by every request for the same selected user until expiry or ResetCache, so
        /// callers must not change them.
        /// </summary>
        private static List<PeerRoleModuleGroupModel> GetModuleGroupsListCached()
        {
            var cacheKey = PeerInfoModulesKey + PanelSecurity.SelectedUser.Id;
            // The cast yields null when no entry exists or it has expired, and the list is then
            // rebuilt and stored.
            var result = (List<PeerRoleModuleGroupModel>) HttpContext.Current.Cache[cacheKey];
            if (result != null)
                return result;

            result = GetModuleGroupsList();

            HttpContext.Current.Cache.Insert(cacheKey, result, null,
                DateTime.Now.AddMinutes(PEERINFO_CACHE_TIMEOUT), System.Web.Caching.Cache.NoSlidingExpiration);

            return result;
        }

        /// <summary>
        /// Loads the stored modules of the logged-in user's peer role once per role and keeps them
        /// for the cache timeout. Role changes therefore show up only after expiry or ResetCache.
        /// </summary>
        private static PeerRoleModule[] GetPeerRoleModulesCached()
        {
            var cacheKey = PeerRoleModulesKey + PanelSecurity.LoggedUser.PeerRoleId;
            var result = (PeerRoleModule[]) HttpContext.Current.Cache[cacheKey];
            if (result != null)
                return result;

            result = ES.Services.Users.GetPeerRoleModules(PanelSecurity.LoggedUser.PeerRoleId);
            foreach (var module in result)
            {
                // Lowercased once before caching so GetRoleAccess can compare them directly with
                // its lowercased page and control. Every later reader sees the lowered values.
                module.Page = module.Page.ToLower();
                module.Control = module.Control.ToLower();
            }
            HttpContext.Current.Cache.Insert(cacheKey, result, null,
                DateTime.Now.AddMinutes(PEERINFO_CACHE_TIMEOUT), System.Web.Caching.Cache.NoSlidingExpiration);

            return result;
        }


        /// <summary>
        /// Removes the entries of both kinds for all users and roles, not only the current ones.
        /// Call it after a role's modules change so checks stop using stale data.
        /// </summary>
        public static void ResetCache()
        {
            var keysToRemove = new List<string>();
            // Keys are gathered first and removed afterwards, so the cache is not changed while it
            // is being enumerated.
            for (var i = HttpContext.Current.Cache.GetEnumerator(); i.MoveNext();)
            {
                var key = i.Key?.ToString();
                if (key == null)
                    continue;

                if (!(key.StartsWith(PeerInfoModulesKey) || key.StartsWith(PeerRoleModulesKey)))
                    continue;

                keysToRemove.Add(i.Key.ToString());
            }

            foreach (var keyToRemove in keysToRemove)
            {
                HttpContext.Current.Cache.Remove(keyToRemove);
            }
        }

        /// <summary>
        /// Creates peer role modules based on module models
        /// </summary>
        /// <param name="peerRoleId">Peer role id</param>
        /// <param name="moduleModels">Module models</param>
        /// <returns>Peer role modules</returns>
        public static IEnumerable<PeerRoleModule> CreateModules(int peerRoleId, List<PeerRoleModuleModel> moduleModels)
        {
            // Maps each model's Allow flags to one stored access level. Some models also add
            // derived entries for related page and control pairs, and each derived entry inherits
            // the same level.
            var peerRoles = new List<PeerRoleModule>();

            foreach (var moduleModel in moduleModels)
            {
                var module = new PeerRoleModule
                {
                    PeerRoleId = peerRoleId,
                    Page = moduleModel.Page,
                    Control = moduleModel.Control
                };

                // The first model with a given PageControlName wins, and later duplicates are
                // dropped. Derived entries added below are already in the list, so a later model
                // matching one of them is dropped too.
                if (peerRoles.Any(r => r.PageControlName == module.PageControlName))
                {
                    continue;
                }

                // The strongest flag set decides the level. For example, AllowView and AllowEdit
                // both true with the others false gives Edit. No flag set gives NoAccess.
                if (moduleModel.AllowDelete)
                {
                    module.AccessType = (int)RoleAccessType.Delete;
                }
                else if (moduleModel.AllowCreate)
                {
                    module.AccessType = (int)RoleAccessType.Create;
                }
                else if (moduleModel.AllowEdit)
                {
                    module.AccessType = (int)RoleAccessType.Edit;
                }
                else if (moduleModel.AllowView)
                {
                    module.AccessType = (int)RoleAccessType.View;
                }
                else
                {
                    module.AccessType = (int)RoleAccessType.NoAccess;
                }

                peerRoles.Add(module);

                // Access to the spaces list also covers SpaceHome with the module's own control
                // and with the import, restore, backup and delete controls.
                if (module.PageControlName == "UserSpaces")
                {
                    peerRoles.Add(new PeerRoleModule
                    {
                        PeerRoleId = module.PeerRoleId,
                        Page = "SpaceHome",
                        Control = module.Control,
                        AccessType = module.AccessType
                    });
                    peerRoles.Add(new PeerRoleModule
                    {
                        PeerRoleId = module.PeerRoleId,
                        Page = "SpaceHome",
                        Control = "import",
                        AccessType = module.AccessType
                    });
                    peerRoles.Add(new PeerRoleModule
                    {
                        PeerRoleId = module.PeerRoleId,
                        Page = "SpaceHome",
                        Control = "restore",
                        AccessType = module.AccessType
                    });
                    peerRoles.Add(new PeerRoleModule
                    {
                        PeerRoleId = module.PeerRoleId,
                        Page = "SpaceHome",
                        Control = "backup",
                        AccessType = module.AccessType
                    });
                    peerRoles.Add(new PeerRoleModule
                    {
                        PeerRoleId = module.PeerRoleId,
                        Page = "SpaceHome",
                        Control = "delete",
                        AccessType = module.AccessType
                    });
                }

                // Access to customers carries over to the edit_details, change_password and delete
                // controls on Home.
                if (module.PageControlName == "UserCustomers")
                {
                    peerRoles.Add(new PeerRoleModule
                    {
                        PeerRoleId = module.PeerRoleId,
                        Page = "Home",
                        Control = "edit_details",
                        AccessType = module.AccessType
                    });
                    peerRoles.Add(new PeerRoleModule
                    {
                        PeerRoleId = module.PeerRoleId,
                        Page = "Home",
                        Control = "change_password",
                        AccessType = module.AccessType
                    });
                    peerRoles.Add(new PeerRoleModule
                    {
                        PeerRoleId = module.PeerRoleId,
                        Page = "Home",
                        Control = "delete",
                        AccessType = module.AccessType
                    });
                }

                // Access to Servers also covers the edit_server control on that page.
                if (module.PageControlName == "Servers")
                {
                    peerRoles.Add(new PeerRoleModule
                    {
                        PeerRoleId = module.PeerRoleId,
                        Page = "Servers",
                        Control = "edit_server",
                        AccessType = module.AccessType
                    });
                }

                // Both settings pages get an edit_settings control entry on the same page, named
                // after the module's PageControlName.
                if (module.PageControlName == "UserAccountPolicySettings" ||
                    module.PageControlName == "UserAccountMailTemplateSettings")
                {
                    peerRoles.Add(new PeerRoleModule
                    {
                        PeerRoleId = module.PeerRoleId,
                        Page = module.PageControlName,
                        Control = "edit_settings",
                        AccessType = module.AccessType
                    });
                }

                // Domains access under SpaceExchangeServer also grants the org_domains control
                // there.
                if (module.PageControlName == "SpaceExchangeServer.domains")
                {
                    peerRoles.Add(new PeerRoleModule
                    {
                        PeerRoleId = module.PeerRoleId,
                        Page = "SpaceExchangeServer",
                        Control = "org_domains",
                        AccessType = module.AccessType
                    });
                }
            }

            return peerRoles;
        }

        /// <summary>
        /// Returns role access for current user
        /// </summary>
        public static RoleAccessType GetRoleAccess()
        {
            // Uses the current request's page id and its ctl parameter.
            var page = PortalUtils.GetCurrentPageId();
            var ctl = PanelRequest.Ctl;
            return GetRoleAccess(page, ctl);
        }

        /// <summary>
        /// True for administrators who are not peers, and for peers whose access reaches Edit or
        /// who have no rule for the page.
        /// </summary>
        public static bool IsEditableOrAdmin(string page, string ctl = "")
        {
            return IsAccessibleOrAdmin(RoleAccessType.Edit, page, ctl);
        }

        /// <summary>
        /// Same as IsEditableOrAdmin, but the peer's access must reach Delete.
        /// </summary>
        public static bool IsDeletableOrAdmin(string page, string ctl = "")
        {
            return IsAccessibleOrAdmin(RoleAccessType.Delete, page, ctl);
        }

        private static bool IsAccessibleOrAdmin(RoleAccessType accessType, string page, string ctl)
        {
            // Non-peers skip the role lookup entirely. Only the Administrator role passes, and any
            // other non-peer gets false.
            if (!PanelSecurity.LoggedUser.IsPeer)
            {
                return PanelSecurity.LoggedUser.Role == UserRole.Administrator;
            }

            var roleAccess = GetRoleAccess(page, ctl);
            // AllowAll means no rule governs this page, so the peer is allowed. Otherwise the granted
            // level must reach the requested one. This relies on the RoleAccessType values being
            // ordered by strength.
            return roleAccess == RoleAccessType.AllowAll || roleAccess >= accessType;
        }



        /// <summary>
        /// Returns role access for specified page
        /// </summary>
        /// <param name="page">Page</param>
        public static RoleAccessType GetRoleAccess(string page, string control = "")
        {
            // Only logged-in peers with a positive role id are restricted. Everyone else gets
            // AllowAll, which IsAccessibleOrAdmin treats as allowed and the menus show.
            if (PanelSecurity.LoggedUser == null || !PanelSecurity.LoggedUser.IsPeer ||
                PanelSecurity.LoggedUser.PeerRoleId <= 0)
            {
                return RoleAccessType.AllowAll;
            }

            // These pages are compared before lowercasing, so only the exact casing shown is
            // exempt. They stay reachable for every restricted peer.
            if (page == "MaintenanceModePage" || page == "Login" || page == "LoggedUserDetails")
            {
                return RoleAccessType.AllowAll;
            }

            // Null becomes an empty string, so a missing control matches entries stored with an
            // empty control.
            page = page?.ToLower() ?? "";
            control = control?.ToLower() ?? "";

            // A page-level entry, one with an empty control, matches only when the request has no
            // control. A request with a control matches only entries carrying that exact control.
            var currentPageModules = GetPeerRoleModulesCached().Where(
                m => (m.Page == page && m.Control == "" && control == "") || (m.Page == page && m.Control == control))
                .ToArray();
            // When several stored modules match, the lowest access level wins. A page-only entry
            // and a page-plus-control entry can both apply, and the stricter one is used. With no
            // match the result is AllowAll, meaning no rule exists, which differs from NoAccess.
            var result = currentPageModules.Length > 0 ? (RoleAccessType)currentPageModules.Min(m => m.AccessType) : RoleAccessType.AllowAll;
            // A page or control that has no stored rule but does appear in the grantable list is
            // reported as NoAccess. Pages that were never grantable stay AllowAll, so callers leave
            // them open.
            if (result == RoleAccessType.AllowAll)
            {
                // A temporary model is used only to compute the PageControlName of the lowercased
                // page and control, so it can be compared with the grantable list.
                var currentModule = new PeerRoleModuleModel
                {
                    Page = page,
                    Control = control
                };
                // Reads the grantable list cached for the selected user. If the pair is grantable
                // but this role stored nothing for it, the peer is denied.
                if (GetModuleGroupsListCached().SelectMany(g => g.Modules)
                        .Any(m => m.PageControlName == currentModule.PageControlName))
                {
                    return RoleAccessType.NoAccess;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks whether current page is mailbox plans page.
        /// Mailbox plans are accessible only for administrators
        /// </summary>
        /// <returns>True if current page is mailbox plans page, false otherwise</returns>
        public static bool IsMailboxPlanPage()
        {
            // Current page id and ctl parameter, passed to the two-argument overload.
            var page = PortalUtils.GetCurrentPageId();
            var ctl = PanelRequest.Ctl;
            return IsMailboxPlanPage(page, ctl);
        }

        public static bool IsMailboxPlanPage(string page, string control)
        {
            // Exact, case-sensitive match on both values. A control of null or any other casing
            // returns false.
            return page == "SpaceExchangeServer" && control == "mailboxplans";
        }

        /// <summary>
        /// Grantable only when packages are null, per GetModuleGroupsList. It covers two SpaceHome
        /// controls.
        /// </summary>
        private static PeerRoleModuleGroupModel CreateQuotaAddonGroup()
        {
            return new PeerRoleModuleGroupModel
            {
                DisplayName = GetSharedLocalizedString("PeerRole.QuotaGroup"),
                Modules = {
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.QuotaEdit"),
                        Page = "SpaceHome", Control = "edit_details"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.AddonEdit"),
                        Page = "SpaceHome", Control = "edit_addon"
                    }
                }
            };
        }

        /// <summary>
        /// Device actions, each a control on the Devices page. A role's stored modules are matched
        /// by PageControlName, so renaming a Page or Control here stops existing stored entries
        /// from matching.
        /// </summary>
        private static PeerRoleModuleGroupModel CreateDevicesFunctionsGroup()
        {
            return new PeerRoleModuleGroupModel
            {
                IsOneColumn = true,
                DisplayName = GetSharedLocalizedString("PeerRole.DeviceFunctions"),
                Modules =
                {
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.RebootMachines"),
                        Page = "Devices",
                        Control = "reboot_machines"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.FirewallAccess"),
                        Page = "Devices",
                        Control = "firewall_access"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.RepairSettings"),
                        Page = "Devices",
                        Control = "repair_settings"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.ScreenConnectConnection"),
                        Page = "Devices",
                        Control = "screenconnect_connection"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.DeleteDevice"),
                        Page = "Devices",
                        Control = "delete_device"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.UpdateAgent"),
                        Page = "Devices",
                        Control = "update_agent"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.InstallWinUpdates"),
                        Page = "Devices",
                        Control = "install_win_updates"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.Unmap"),
                        Page = "Devices",
                        Control = "unmap"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.ResetAipSettings"),
                        Page = "Devices",
                        Control = "reset_aip_settings"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.Remap"),
                        Page = "Devices",
                        Control = "remap"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.ReinstallScreenconnect"),
                        Page = "Devices",
                        Control = "reinstall_screenconnect"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.SendLogs"),
                        Page = "Devices",
                        Control = "send_logs"
                    }
                }
            };
        }

        /// <summary>
        /// Subscription actions on the Ecommerce page. Some entries use names such as
        /// rowCancelImmediately or txtNextBillingAt as the control string, and stored entries must
        /// use these same strings.
        /// </summary>
        private static PeerRoleModuleGroupModel CreateSubscriptionsFunctionsGroup()
        {
            return new PeerRoleModuleGroupModel
            {
                IsOneColumn = true,
                DisplayName = GetSharedLocalizedString("PeerRole.SubscriptionFunctions"),
                Modules =
                {
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.SubscriptionsCreditLimit"),
                        Page = "Ecommerce",
                        Control = "credit_limit"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.SubscriptionAdjustBalance"),
                        Page = "Ecommerce",
                        Control = "subscriptions_adjust"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.SubscriptionCancelSubscription"),
                        Page = "Ecommerce",
                        Control = "subscriptions_cancel"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.SubscriptionCancelSubscriptionImmediately"),
                        Page = "Ecommerce",
                        Control = "rowCancelImmediately"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.SubscriptionChangeInvoiceTerm"),
                        Page = "Ecommerce",
                        Control = "ddlInvoiceTerms"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.SubscriptionChangeSubscriptionTerm"),
                        Page = "Ecommerce",
                        Control = "subscriptions_change_term"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.SubscriptionCommentPayment"),
                        Page = "Ecommerce",
                        Control = "rowCommentPayment"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.SubscriptionOfflinePayment"),
                        Page = "Ecommerce",
                        Control = "subscriptions_offline_payment"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.SubscriptionOfflinePaymentMode"),
                        Page = "Ecommerce",
                        Control = "rowOfflineMode"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.SubscriptionReactivate"),
                        Page = "Ecommerce",
                        Control = "subscriptions_reactivate"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.SubscriptionRefund"),
                        Page = "Ecommerce",
                        Control = "subscriptions_refund"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.SubscriptionSetBillingDate"),
                        Page = "Ecommerce",
                        Control = "txtNextBillingAt"
                    },
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.PriceOverrideAllowed"),
                        Page = "Ecommerce",
                        Control = "price_override_allowed"
                    }
                }
            };
        }

        /// <summary>
        /// A single grantable entry for the SOA editor, added only when packages are null.
        /// </summary>
        private static PeerRoleModuleGroupModel CreateDnsGroup()
        {
            return new PeerRoleModuleGroupModel
            {
                DisplayName = GetSharedLocalizedString("PeerRole.DNSGroup"),
                Modules =
                {
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.DNSSOARec"),
                        Page = "DnsSOAEditor", Control = "dnssoarec"
                    }
                }
            };
        }

        /// <summary>
        /// Throws when the site has no Configuration page. Otherwise each leaf page below it
        /// becomes one module.
        /// </summary>
        private static PeerRoleModuleGroupModel GetConfigurationMenu()
        {
            var configuration = PortalConfiguration.Site.Pages["Configuration"];
            if (configuration == null)
            {
                throw new Exception("Configuration page can not be found");
            }
            var group = new PeerRoleModuleGroupModel
            {
                DisplayName = GetSharedLocalizedString("PeerRole.ConfigurationGroup")
            };
            group.Modules.AddRange(GetPageModulesModels(configuration.Pages));
            return group;
        }

        /// <summary>
        /// Throws when the site has no Reporting page. Like the configuration group, it lists only
        /// leaf pages.
        /// </summary>
        private static PeerRoleModuleGroupModel GetReportingMenu()
        {
            var reporting = PortalConfiguration.Site.Pages["Reporting"];
            if (reporting == null)
            {
                throw new Exception("Reporting page can not be found");
            }
            var group = new PeerRoleModuleGroupModel
            {
                DisplayName = GetSharedLocalizedString("PeerRole.ReportingGroup")
            };
            group.Modules.AddRange(GetPageModulesModels(reporting.Pages));
            return group;
        }

        /// <summary>
        /// Walks the page tree depth-first and emits a module only for pages without children. Any
        /// page with children is replaced by its descendants. For example, [A → [A1, A2], B] yields
        /// A1, A2, B. The Control of each module stays unset.
        /// </summary>
        private static List<PeerRoleModuleModel> GetPageModulesModels(List<PortalPage> pages)
        {
            var modules = new List<PeerRoleModuleModel>();

            foreach (var page in pages)
            {
                if (page.Pages.Count > 0)
                {
                    modules.AddRange(GetPageModulesModels(page.Pages));
                }
                else
                {
                    var model = new PeerRoleModuleModel
                    {
                        DisplayName = PortalUtils.GetLocalizedPageName(page.Name),
                        Page = page.Name,
                    };
                    modules.Add(model);
                }
            }
            return modules;
        }

        /// <summary>
        /// A lazy iterator, so it rebuilds both groups each time it is enumerated.
        /// GetSpaceIconsGroups enumerates it again to learn which pages it already listed.
        /// </summary>
        private static IEnumerable<PeerRoleModuleGroupModel> GetAccountMenuItems()
        {
            var significantPagesGroup = new PeerRoleModuleGroupModel
            {
                DisplayName = GetSharedLocalizedString("PeerRole.AdminAccountGroup")
            };

            var userGroup = new PeerRoleModuleGroupModel
            {
                DisplayName = GetSharedLocalizedString("PeerRole.AccountGroup")
            };

            foreach (var node in PortalUtils.GetModuleMenuItems("UserMenu"))
            {
                // Menu entries restricted to other selected-user roles are left out, so the list
                // follows the user being viewed.
                if (!CheckSelectedUserRoleAttribute(node))
                {
                    continue;
                }

                var page = GetXmlAttribute(node, "pageID");
                // Home and SpaceHome are never listed as account pages.
                if (IsSignificantPage(page))
                {
                    continue;
                }
                // These three pages get their own group. Every other menu page goes into the
                // general account group.
                if (page == "UserCustomers" || page == "HostingPlans" || page == "HostingAddons")
                {
                    significantPagesGroup.Modules.Add(new PeerRoleModuleModel { DisplayName = GetNodeTitle(node), Page = page });
                }
                else
                {
                    userGroup.Modules.Add(new PeerRoleModuleModel { DisplayName = GetNodeTitle(node), Page = page });
                }
            }

            // Two pages not taken from the menu are always appended to the account group.
            userGroup.Modules.Add(new PeerRoleModuleModel { DisplayName = GetSharedLocalizedString("PeerRole.CustomerEmailRoutes"), Page = "CustomerEmailSecurityRoutes" });
            userGroup.Modules.Add(new PeerRoleModuleModel { DisplayName = GetSharedLocalizedString("PeerRole.TwoFactorAuthentication"), Page = "TwoFactorAuth" });

            // The separate group is returned only when it is not empty. The account group is
            // always returned, since it holds at least the two appended pages.
            if (significantPagesGroup.Modules.Count > 0)
            {
                yield return significantPagesGroup;
            }

            yield return userGroup;
        }

        /// <summary>
        /// True when the node has no selectedUserContext attribute or it is empty. Otherwise the
        /// selected user's role name must equal one of the comma-separated values, ignoring case.
        /// </summary>
        private static bool CheckSelectedUserRoleAttribute(System.Xml.XmlNode node)
        {
            if (node == null || node.Attributes == null || node.Attributes["selectedUserContext"] == null)
                return true;

            var roleAttrValue = node.Attributes["selectedUserContext"].Value;
            if (string.IsNullOrEmpty(roleAttrValue))
                return true;

            // Values are not trimmed, so an attribute of "A, B" holds " B" with a leading space,
            // which matches no role name.
            var roleValues = roleAttrValue.Split(new[] { ',' });
            var userRole = PanelSecurity.SelectedUser.Role.ToString();

            return roleValues.Any(role => string.Compare(userRole, role, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        private static bool IsSignificantPage(string pageName)
        {
            return pageName == "Home" || pageName == "SpaceHome";
        }

        /// <summary>
        /// Turns each Group node of the UserSpaces module on the Home page into a group of icon
        /// pages. Throws when that module is missing.
        /// </summary>
        private static IEnumerable<PeerRoleModuleGroupModel> GetSpaceIconsGroups(List<int> packages)
        {
            var spacesModule = PortalConfiguration.Site.Pages["Home"].ContentPanes["ContentPane"].Modules.FirstOrDefault(m => m.ModuleDefinitionID == "UserSpaces".ToLower());

            if (spacesModule == null)
            {
                throw new Exception("Home.ContentPane.UserSpaces module can not be found");
            }

            // One cached package context per package id, or null when packages are null, which
            // disables the resource-group filter below.
            var context = packages?.Select(PackagesHelper.GetCachedPackageContext).ToArray();

            // Pages already offered as account items are skipped below, compared without regard to
            // case, so a page never appears in both places.
            var alreadyAdded = GetAccountMenuItems().SelectMany(g => g.Modules)
                .ToList();

            foreach (System.Xml.XmlNode groupNode in spacesModule.SelectNodes("Group"))
            {
                var group = new PeerRoleModuleGroupModel
                {
                    DisplayName = GetNodeTitle(groupNode)
                };

                var iconNodes = groupNode.SelectNodes("Icon");

                if (iconNodes != null)
                {
                    foreach (System.Xml.XmlNode iconNode in iconNodes)
                    {
                        var page = GetXmlAttribute(iconNode, "pageID");
                        // Icons in groups whose pageID is SpaceVPS2012 or SpaceVPS are never
                        // offered.
                        if (groupNode.Attributes["pageID"].Value == "SpaceVPS2012" || groupNode.Attributes["pageID"].Value == "SpaceVPS")
                        {
                            continue;
                        }

                            if (alreadyAdded.Any(m => m.Page.ToLower() == page.ToLower()))
                        {
                            continue;
                        }

                        // Icons in SpaceVPS2016 groups take their title from the icon's
                        // titleresourcekey and also carry the icon's ctl as the control. Other
                        // icons are page-only.
                        if (groupNode.Attributes["pageID"].Value == "SpaceVPS2012" || groupNode.Attributes["pageID"].Value == "SpaceVPS2016")
                        {
                            if (IsSignificantPage(page))
                            {
                                continue;
                            }

                            if (context != null)
                            {
                                var resourceGroup = GetXmlAttribute(iconNode, "resourceGroup");
                                // With a package list, an icon without a resourceGroup is dropped,
                                // as is one whose group no package context contains.
                                if (string.IsNullOrEmpty(resourceGroup) || context.All(c => !c.Groups.ContainsKey(resourceGroup)))
                                {
                                    continue;
                                }
                            }
                            group.Modules.Add(new PeerRoleModuleModel
                            {
                                DisplayName = GetSharedLocalizedString("Text." + GetXmlAttribute(iconNode, "titleresourcekey")),
                                Page = page,
                                Control = GetXmlAttribute(iconNode, "ctl"),
                            });
                        }
                        else
                        {
                            if (IsSignificantPage(page))
                            {
                                continue;
                            }

                            if (context != null)
                            {
                                var resourceGroup = GetXmlAttribute(iconNode, "resourceGroup");
                                if (string.IsNullOrEmpty(resourceGroup) || context.All(c => !c.Groups.ContainsKey(resourceGroup)))
                                {
                                    continue;
                                }
                            }
                            group.Modules.Add(new PeerRoleModuleModel
                            {
                                DisplayName = GetNodeTitle(iconNode),
                                Page = page,
                            });
                        }
                    }

                    // The documentation group is renamed, its SpaceExchangeServer entry is
                    // relabelled, and fixed pages plus their linked_item_log controls are added.
                    // These pages are grantable even when no icon lists them.
                    if (groupNode.Attributes["pageID"].Value == "DocumentationNotes")
                    {
                        group.DisplayName = GetSharedLocalizedString("PeerRole.Documentation");

                        var serviceModule = group.Modules.FirstOrDefault(o => o.Page == "SpaceExchangeServer");
                        if (serviceModule != null)
                        {
                            serviceModule.DisplayName = GetSharedLocalizedString("PeerRole.AuthorizerSettings");
                        }

                        group.Modules.Add(new PeerRoleModuleModel { DisplayName = GetSharedLocalizedString("PeerRole.PhotoGallery"), Page = "DocumentationPhotoGallery", Control = "" });
                        group.Modules.Add(new PeerRoleModuleModel { DisplayName = GetSharedLocalizedString("PeerRole.Notes"), Page = "DocumentationNotes", Control = "" });
                        group.Modules.Add(new PeerRoleModuleModel { DisplayName = GetSharedLocalizedString("PeerRole.Passwords"), Page = "DocumentationPasswords", Control = "" });
                        group.Modules.Add(new PeerRoleModuleModel { DisplayName = GetSharedLocalizedString("PeerRole.Certificates"), Page = "DocumentationCertificates", Control = "" });


                        group.Modules.Add(new PeerRoleModuleModel { DisplayName = GetSharedLocalizedString("PeerRole.AuthorizerSettings"), Page = "SpaceExchangeServer", Control = "authorizer_settings" });
                        group.Modules.Add(new PeerRoleModuleModel { DisplayName = GetSharedLocalizedString("PeerRole.PhotoGalleryLog"), Page = "DocumentationPhotoGallery", Control = "linked_item_log" });
                        group.Modules.Add(new PeerRoleModuleModel { DisplayName = GetSharedLocalizedString("PeerRole.NotesLog"), Page = "DocumentationNotes", Control = "linked_item_log" });
                        group.Modules.Add(new PeerRoleModuleModel { DisplayName = GetSharedLocalizedString("PeerRole.PasswordsLog"), Page = "DocumentationPasswords", Control = "linked_item_log" });
                        group.Modules.Add(new PeerRoleModuleModel { DisplayName = GetSharedLocalizedString("PeerRole.CertificatesLog"), Page = "DocumentationCertificates", Control = "linked_item_log" });
                    }
                    // A group left empty after filtering is not returned.
                    if (group.Modules.Any())
                    {
                        yield return group;
                    }
                }
            }
        }


        /// <summary>
        /// The organization menu builder is scoped to the given packages, or unscoped when they are
        /// null. Its menu is read back as groups.
        /// </summary>
        private static IEnumerable<PeerRoleModuleGroupModel> GetOrganizationGroups(List<int> packages)
        {
            var helper = packages != null
                ? new OrganizationMenuBuilder(packages.ToArray())
                : new OrganizationMenuBuilder();

            var menu = new System.Web.UI.WebControls.MenuItemCollection();

            helper.BindMenu(menu);

            foreach (System.Web.UI.WebControls.MenuItem child in menu)
            {
                var group = new PeerRoleModuleGroupModel { DisplayName = child.Text };

                foreach (System.Web.UI.WebControls.MenuItem childOfChild in child.ChildItems)
                {
                    // Each second-level item becomes a SpaceExchangeServer module whose control is
                    // the menu item's Value.
                    group.Modules.Add(new PeerRoleModuleModel { DisplayName = childOfChild.Text, Page = "SpaceExchangeServer", Control = childOfChild.Value });
                }

                // Groups are returned even when their menu item has no children.
                yield return group;
            }
        }

        private static List<int> GetPackages()
        {
            if (PanelSecurity.SelectedUser == null)
            {
                return null;
            }

            // Users with RoleId 1 or 2 get no package list, which makes GetModuleGroupsList add
            // the unfiltered groups.
            if (PanelSecurity.SelectedUser.RoleId == 1 || PanelSecurity.SelectedUser.RoleId == 2)
            {
                return null;
            }

            return ES.Services.Packages.GetPackages(PanelSecurity.SelectedUser.Id).Select(p => p.PackageId).ToList();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Sets the Allow flags on the built modules from the role's stored access levels. Modules
        /// without a stored entry, and every module when peerRoleId is zero or less, keep their
        /// default flags.
        /// </summary>
        private static void FillAccessAllows(int peerRoleId, List<PeerRoleModuleGroupModel> result)
        {
            if (peerRoleId <= 0)
                return;

            // Read straight from the service rather than the role cache, because that cache is
            // keyed by the logged-in user's role, not the role being shown.
            var peerRoleModules = ES.Services.Users.GetPeerRoleModules(peerRoleId);
            foreach (var module in result.SelectMany(g => g.Modules))
            {
                var peerRole = peerRoleModules.FirstOrDefault(db => db.PageControlName == module.PageControlName);
                if (peerRole != null)
                {
                    // The flags are cumulative under the ordering these comparisons assume. For
                    // example, a stored Create sets View, Edit and Create but not Delete.
                    // AllowDelete needs exactly Delete. CreateModules maps these flags back to the
                    // same level.
                    module.AllowView = peerRole.AccessType >= (int)RoleAccessType.View;
                    module.AllowEdit = peerRole.AccessType >= (int)RoleAccessType.Edit;
                    module.AllowCreate = peerRole.AccessType >= (int)RoleAccessType.Create;
                    module.AllowDelete = peerRole.AccessType == (int)RoleAccessType.Delete;
                }
            }
        }

        /// <summary>
        /// Localized page name taken from the node's pageID attribute.
        /// </summary>
        private static string GetNodeTitle(System.Xml.XmlNode node)
        {
            return PortalUtils.GetLocalizedPageName(GetXmlAttribute(node, "pageID"));
        }

        /// <summary>
        /// Looks up a shared localized string from the TalleRex resource set.
        /// </summary>
        private static string GetSharedLocalizedString(string str)
        {
            return PortalUtils.GetSharedLocalizedString("TalleRex", str);
        }

        /// <summary>
        /// Returns null when the node has no attributes or lacks the named one, instead of
        /// throwing.
        /// </summary>
        private static string GetXmlAttribute(System.Xml.XmlNode node, string name)
        {
            return node.Attributes == null ||
                   node.Attributes[name] == null ? null : node.Attributes[name].Value;
        }

        /// <summary>
        /// Fixed group holding one control of the edit_peer page.
        /// </summary>
        private static PeerRoleModuleGroupModel CreatePeersGroup()
        {
            return new PeerRoleModuleGroupModel
            {
                DisplayName = GetSharedLocalizedString("PeerRole.PeersFunctions"),
                IsOneColumn = true,
                Modules =
                {
                    new PeerRoleModuleModel
                    {
                        DisplayName = GetSharedLocalizedString("PeerRole.ReinvitePeer"),
                        Page = "edit_peer", Control = "reinvite_peer"
                    }
                }
            };
        }

        #endregion
    }
}
