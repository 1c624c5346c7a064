/*
 * Static helpers that turn raw values from data table rows into the strings a grid renders for the
 * exchangeserver module: localized texts, themed icon paths and edit page links. Localization
 * finds a resource file through a module control's Src under the desktop modules folder and falls
 * back to an empty string. Each link builder reads the current item and package from the request
 * and security context and gets the site module id from GetModuleId. It passes these to
 * PortalControlBase.EditUrlStat and makes the result application-absolute. The icon pickers map
 * account type, plan type, state or location to a file name in the Exchange theme folder.
 */
using System;
using System.Linq;
using System.Web;
using TalleRex.WebPortal;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.Code.DataTableData.Helpers
{
    public class OrganizationUsersHelper
    {
        /// <summary>
        /// Prefix joined to a control's Src to form the app-relative resource path, so a Src of
        /// "x.ascx" becomes "~/DesktopModules/x.ascx".
        /// </summary>
        private static readonly string _resourceFolderPath = "~/DesktopModules/";
        private static readonly string _moduleName = "exchangeserver";

        /// <summary>
        /// Control key used by the one-argument GetLocalizedString overload.
        /// </summary>
        private static readonly string _controllKey = "mailboxes";

        /// <summary>
        /// Returns the key of the first site module whose definition id equals the module name,
        /// ignoring case in the current culture. First throws InvalidOperationException when no
        /// site module matches, so every edit URL builder below fails the same way on such a site.
        /// </summary>
        public static int GetModuleId()
        {
            return PortalConfiguration.Site.Modules
                .Where(x => string.Equals(x.Value.ModuleDefinitionID, _moduleName, StringComparison.CurrentCultureIgnoreCase))
                .First().Key;
        }

        /// <summary>
        /// Does the same lookup as GetModuleId but returns the PageModule itself, and throws the
        /// same exception when nothing matches.
        /// </summary>
        public static PageModule GetModule()
        {
            return PortalConfiguration.Site.Modules
                .Where(x => string.Equals(x.Value.ModuleDefinitionID, _moduleName, StringComparison.CurrentCultureIgnoreCase))
                .First().Value;
        }

        public static string GetSharedLocalizedString(string moduleName, string resourceKey)
        {
            return PortalUtils.GetSharedLocalizedString(moduleName, resourceKey);
        }

        /// <summary>
        /// Uses the mailboxes control of the exchangeserver module as the resource source.
        /// </summary>
        public static string GetLocalizedString(string resourceKey)
        {
            return GetLocalizedString(resourceKey, _moduleName, _controllKey);
        }

        /// <summary>
        /// Looks up the control by key in the named module definition. A null key or a key missing
        /// from the definition's Controls leaves no control, and then, as with an empty Src, the
        /// result is an empty string and no lookup is made.
        /// </summary>
        public static string GetLocalizedString(string resourceKey, string moduleName, string controllKey = null)
        {
            var moduleDefinition = PortalConfiguration.ModuleDefinitions[moduleName];
            ModuleControl controlDefinition = null;

            if (controllKey != null && moduleDefinition.Controls.ContainsKey(controllKey))
                controlDefinition = moduleDefinition.Controls[controllKey];

            string result;
            if (controlDefinition != null && !string.IsNullOrEmpty(controlDefinition.Src))
            {
                result = PortalUtils.GetLocalizedString(_resourceFolderPath + controlDefinition.Src, resourceKey);
            }
            else
            {
                result = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Global rules get the company icon and all other rules the admin icon, both from the
        /// Exchange theme folder. The path is returned as PortalUtils gives it, without ToAbsolute.
        /// </summary>
        public static string GetRuleType(bool global)
        {
            return PortalUtils.GetThemedImage(string.Format("Exchange/{0}", global?"company24.png":"admin_16.png"));
        }

        public static string GetTransportRuleImage()
        {
            return PortalUtils.GetThemedImage($"Exchange/company24.png");
        }

        /// <summary>
        /// Casts the stored integer to ExchangeMailboxPlanType. Regular and shared user mailbox
        /// plans map to company24.png, and any other value, including one not defined in the enum,
        /// maps to admin_16.png.
        /// </summary>
        public static string GetPlanType(int mailboxPlanType)
        {
            var filename = string.Empty;
            var planType = (ExchangeMailboxPlanType)mailboxPlanType;

            switch (planType)
            {
                case ExchangeMailboxPlanType.RegularUserMailbox:
                    filename = "company24.png";
                    break;
                case ExchangeMailboxPlanType.SharedUserMailbox:
                    filename = "company24.png";
                    break;
                default:
                    filename = "admin_16.png";
                    break;
            }

            return PortalUtils.GetThemedImage($"Exchange/{filename}");
        }

        /// <summary>
        /// Returns an empty string for ids of zero or less without calling the service. For a
        /// positive id, a null location from the service yields null, not an empty string.
        /// </summary>
        public static string GetLocationTooltip(int locationId)
        {
            var tooltip = "";

            if (locationId > 0)
            {
                var location = ES.Services.Organizations.GetOrganizationLocationFast(locationId);
                tooltip = location?.LocationName;
            }

            return tooltip;
        }

        /// <summary>
        /// Secured accounts get the shield icon and all others the blank Exchange spacer. Both
        /// paths are made absolute through GetThemedImage.
        /// </summary>
        public static string GetAccountSecurityImage(bool security)
        {
            var fileName = "Exchange/blank16.gif";

            if (security)
            {
                fileName = "shield_16.png";
            }

            return GetThemedImage(fileName);
        }

        public static string GetDailyJournalEmailImage()
        {
            return GetThemedImage("shield_red_16.png");
        }

        /// <summary>
        /// Positive location ids show the location icon; zero or negative ids show the blank
        /// spacer.
        /// </summary>
        public static string GetLocationImage(int locationId)
        {
            var fileName = "blank16.gif";

            if (locationId > 0)
            {
                fileName = "location16.png";
            }

            return GetThemedImage($"Exchange/{fileName}");
        }

        /// <summary>
        /// The type checks run in order, and a match replaces the default mailbox icon. The VIP
        /// check runs last and overrides any type: a Room account with vip true, in a package whose
        /// context has a "Service Levels" group, gets vip_user_16.png, not room_16.gif.
        /// </summary>
        public static string GetAccountImage(ExchangeAccountType accountType, bool vip)
        {
            string filename = "mailbox_16.gif";

            if (accountType == ExchangeAccountType.Contact)
            {
                filename = "contact_16.gif";
            }
            else if (accountType == ExchangeAccountType.DistributionList)
            {
                filename = "dlist_16.gif";
            }
            else if (accountType == ExchangeAccountType.Room)
            {
                filename = "room_16.gif";
            }
            else if (accountType == ExchangeAccountType.Equipment)
            {
                filename = "equipment_16.gif";
            }
            else if (accountType == ExchangeAccountType.SharedMailbox)
            {
                filename = "shared_16.gif";
            }

            // The package context is loaded on every call, even when vip is false.
            var cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);

            if (vip && cntx.Groups.ContainsKey("Service Levels"))
            {
                filename = "vip_user_16.png";
            }

            return PortalUtils.GetThemedImage("Exchange/" + filename);
        }

        /// <summary>
        /// Uses the page id of the current request, while the user and mailbox builders take the
        /// page id as a parameter.
        /// </summary>
        public static string GetDomainRecordsEditUrl(int domainId)
        {
            // Each link carries the current ItemID so the target page stays on the same
            // organization item, and SpaceID is the current package.
            var arg = new[]
            {
                "DomainID=" + domainId.ToString(),
                "ItemID=" + PanelRequest.ItemID.ToString()
            };
            var domainUrl = PortalControlBase.EditUrlStat(PanelRequest.GetPID(), GetModuleId(), "SpaceID",
                PanelSecurity.PackageId.ToString(),
                "domain_records", arg);
            return VirtualPathUtility.ToAbsolute(domainUrl);
        }


        /// <summary>
        /// Builds the edit_user page link for an account. GetOrganizationUserEditUrl targets the
        /// same control but also adds Context=User.
        /// </summary>
        public static string GetUserEditUrl(int accountId, string pid)
        {
            var arg = new[] { "AccountID=" + accountId.ToString(), "ItemID=" + PanelRequest.ItemID.ToString() };
            var userUrl = PortalControlBase.EditUrlStat(pid, GetModuleId(), "SpaceID",
                PanelSecurity.PackageId.ToString(),
                "edit_user", arg);
            return VirtualPathUtility.ToAbsolute(userUrl);
        }

        /// <summary>
        /// Builds the mailbox_settings page link for an account, using the given page id.
        /// </summary>
        public static string GetMailboxEditUrl(int accountId, string pid)
        {
            var arg = new[] { "AccountID=" + accountId.ToString(), "ItemID=" + PanelRequest.ItemID.ToString() };
            var userUrl = PortalControlBase.EditUrlStat(pid, GetModuleId(), "SpaceID",
                PanelSecurity.PackageId.ToString(),
                "mailbox_settings", arg);
            return VirtualPathUtility.ToAbsolute(userUrl);
        }

        /// <summary>
        /// Adds Context=User to the arguments, as the Office 365 and organization user links do.
        /// </summary>
        public static string GetPersonalFolderEditUrl(int accountId, string pid)
        {
            var arg = new[] { "AccountID=" + accountId.ToString(), "ItemID=" + PanelRequest.ItemID.ToString(), "Context=User" };
            var userUrl = PortalControlBase.EditUrlStat(pid, GetModuleId(), "SpaceID",
                PanelSecurity.PackageId.ToString(),
                "user_personal_folder", arg);
            return VirtualPathUtility.ToAbsolute(userUrl);
        }

        public static string GetUserO365Url(int accountId, string pid)
        {
            var arg = new[] { "AccountID=" + accountId.ToString(), "ItemID=" + PanelRequest.ItemID.ToString(), "Context=User" };
            var userUrl = PortalControlBase.EditUrlStat(pid, GetModuleId(), "SpaceID",
                PanelSecurity.PackageId.ToString(),
                "user_o365", arg);
            return VirtualPathUtility.ToAbsolute(userUrl);
        }

        public static string GetMailboxRuleDisplayUrl(int mailboxRuleID)
        {
            var arg = new[] { "MailboxRuleID=" + mailboxRuleID, "ItemID=" + PanelRequest.ItemID.ToString() };
            var mailboxRuleUrl = PortalControlBase.EditUrlStat(PanelRequest.GetPID(), GetModuleId(), "SpaceID",
                PanelSecurity.PackageId.ToString(),
                "add_exchangemailboxrule", arg);
            return VirtualPathUtility.ToAbsolute(mailboxRuleUrl);
        }

        /// <summary>
        /// The flag is written with bool.ToString, so the argument reads
        /// "IsExchangeGlobalRule=True" or "IsExchangeGlobalRule=False".
        /// </summary>
        public static string GetExchangeOnlineMailboxRuleDisplayUrl(int mailboxRuleID, bool isExchangeGlobalRule)
        {
            var arg = new[] { "MailboxRuleID=" + mailboxRuleID, "ItemID=" + PanelRequest.ItemID.ToString(), "IsExchangeGlobalRule="+ isExchangeGlobalRule };
            var mailboxRuleUrl = PortalControlBase.EditUrlStat(PanelRequest.GetPID(), GetModuleId(), "SpaceID",
                PanelSecurity.PackageId.ToString(),
                "add_exchangeonlinemailboxrule", arg);
            return VirtualPathUtility.ToAbsolute(mailboxRuleUrl);
        }

        /// <summary>
        /// A Guid joined to a string is written in its default hyphenated form.
        /// </summary>
        public static string GetExchangeOnlineTransportRuleDisplayUrl(Guid transportRuleId)
        {
            var arg = new[] { "TransportRuleId=" + transportRuleId, "ItemID=" + PanelRequest.ItemID.ToString() };
            var url = PortalControlBase.EditUrlStat(PanelRequest.GetPID(), GetModuleId(), "SpaceID",
                PanelSecurity.PackageId.ToString(),
                "eo_transport_rules_edit", arg);
            return VirtualPathUtility.ToAbsolute(url);
        }

        public static string GetExchangeTransportRuleDisplayUrl(Guid transportRuleId)
        {
            var arg = new[] { "TransportRuleId=" + transportRuleId, "ItemID=" + PanelRequest.ItemID.ToString() };
            var url = PortalControlBase.EditUrlStat(PanelRequest.GetPID(), GetModuleId(), "SpaceID",
                PanelSecurity.PackageId.ToString(),
                "transport_rules_edit", arg);
            return VirtualPathUtility.ToAbsolute(url);
        }

        public static string GetExchangeOnlineDynamicDistributionGroupDisplayUrl(Guid dynamicDistributionGroupId)
        {
            var arg = new[] { "DynamicDistributionGroupId=" + dynamicDistributionGroupId, "ItemID=" + PanelRequest.ItemID.ToString() };
            var url = PortalControlBase.EditUrlStat(PanelRequest.GetPID(), GetModuleId(), "SpaceID",
                PanelSecurity.PackageId.ToString(),
                "eo_dynamic_distribution_lists_edit", arg);
            return VirtualPathUtility.ToAbsolute(url);
        }

        public static string GetExchangeDynamicDistributionGroupDisplayUrl(Guid dynamicDistributionGroupId)
        {
            var arg = new[] { "DynamicDistributionGroupId=" + dynamicDistributionGroupId, "ItemID=" + PanelRequest.ItemID.ToString() };
            var url = PortalControlBase.EditUrlStat(PanelRequest.GetPID(), GetModuleId(), "SpaceID",
                PanelSecurity.PackageId.ToString(),
                "dynamic_distribution_lists_edit", arg);
            return VirtualPathUtility.ToAbsolute(url);
        }

        public static string GetLocationIPAddressEditURL(int addressID, int PackageAddressID)
        {
            var arg = new[] { "AddressID=" + addressID, "PackageAddressID=" + PackageAddressID, "ItemID=" + PanelRequest.ItemID.ToString() };
            var url = PortalControlBase.EditUrlStat(PanelRequest.GetPID(), GetModuleId(), "SpaceID",
                PanelSecurity.PackageId.ToString(),
                "all_locations_ip_addresses_edit", arg);
            return VirtualPathUtility.ToAbsolute(url);
        }

        /// <summary>
        /// Exactly one of AddressID and AddressValue carries a value. A positive addressID fills
        /// AddressID and leaves AddressValue empty, while zero or less sends the external IP
        /// instead: addressID 0 with externalIp "e" gives "AddressID=" and "AddressValue=e".
        /// </summary>
        public static string GetUnallocatedIPAddresssCommentEditURL(int addressID, string externalIp)
        {
            var arg = new[] { 
                "AddressID=" + (addressID > 0 ? addressID.ToString() : string.Empty),
                "AddressValue=" + (addressID > 0 ? string.Empty : externalIp),
                "ItemID=" + PanelRequest.ItemID.ToString() 
            };

            var url = PortalControlBase.EditUrlStat(PanelRequest.GetPID(), GetModuleId(), "SpaceID",
                PanelSecurity.PackageId.ToString(),
                "all_locations_unallocated_ip_edit_comment", arg);
            return VirtualPathUtility.ToAbsolute(url);
        }


        /// <summary>
        /// Links to the disclaimers_settings page of an account, using the current request's page
        /// id.
        /// </summary>
        public static string GetExchangeDisclaimerEditUrl(int accountId)
        {
            var arg = new[] { "AccountID=" + accountId.ToString(), "ItemID=" + PanelRequest.ItemID.ToString() };

            var url = PortalControlBase.EditUrlStat(PanelRequest.GetPID(), GetModuleId(), "SpaceID",
                PanelSecurity.PackageId.ToString(),
                "disclaimers_settings", arg);

            return VirtualPathUtility.ToAbsolute(url);
        }

        /// <summary>
        /// Links to the add_mailboxplan page for an existing plan id.
        /// </summary>
        public static string GetMailboxPlanDisplayUrl(int mailboxPlanId)
        {
            var arg = new[] { "MailboxPlanId=" + mailboxPlanId, "ItemID=" + PanelRequest.ItemID.ToString() };
            var mailboxRuleUrl = PortalControlBase.EditUrlStat(PanelRequest.GetPID(), GetModuleId(), "SpaceID",
                PanelSecurity.PackageId.ToString(),
                "add_mailboxplan", arg);
            return VirtualPathUtility.ToAbsolute(mailboxRuleUrl);
        }

        public static string GetOrganizationUserEditUrl(int accountId, string pid)
        {
            var arg = new[] { "AccountID=" + accountId.ToString(), "ItemID=" + PanelRequest.ItemID.ToString(), "Context=User"};
            var userUrl = PortalControlBase.EditUrlStat(pid, GetModuleId(), "SpaceID",
                PanelSecurity.PackageId.ToString(),
                "edit_user", arg);
            return VirtualPathUtility.ToAbsolute(userUrl);
        }
        
        /// <summary>
        /// Locked wins over disabled: locked true shows locked.png whatever disabled is, and only
        /// an unlocked account with disabled true shows disabled.png.
        /// </summary>
        public static string GetStateImage(bool locked, bool disabled)
        {
            string fileName = "enabled.png";

            if (locked)
            {
                fileName = "locked.png";
            }
            else
            {
                if (disabled)
                {
                    fileName = "disabled.png";
                }
            }

            return PortalUtils.GetThemedImage("Exchange/" + fileName);
        }

        /// <summary>
        /// Precedence runs from account type, to locations, to VIP. Room and Equipment have their
        /// own icons and every other type gets the admin icon. Any non-empty locations string
        /// replaces that with the location user icon, and VIP in a package with a "Service Levels"
        /// group replaces both.
        /// </summary>
        public static string GetAccountImage(ExchangeAccountType accountType, bool vip, string locations)
        {
            var cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
            var fileName = string.Empty;

            switch (accountType)
            {
                case ExchangeAccountType.Room:
                    fileName = "room_16.gif";
                    break;
                case ExchangeAccountType.Equipment:
                    fileName = "equipment_16.gif";
                    break;
                default:
                    fileName = "admin_16.png";
                    break;
            }

            if (!string.IsNullOrEmpty(locations))
            {
                fileName = "location_user_16.png";
            }

            if (vip && cntx.Groups.ContainsKey("Service Levels"))
            {
                fileName = "vip_user_16.png";
            }

            return PortalUtils.GetThemedImage("Exchange/" + fileName);
        }

        /// <summary>
        /// Wraps PortalUtils.GetThemedImage in VirtualPathUtility.ToAbsolute so callers get an
        /// application-absolute path. The icon methods in this class that call PortalUtils directly
        /// skip this step.
        /// </summary>
        public static string GetThemedImage(string imageUrl)
        {
            return VirtualPathUtility.ToAbsolute(PortalUtils.GetThemedImage(imageUrl));
        }

        /// <summary>
        /// Returns the network drive icon without ToAbsolute.
        /// </summary>
        public static string GetLetterImage()
        {
            return PortalUtils.GetThemedImage("Exchange/net_drive16.png");
        }
    }
}
