/*
 * Builds a navigation menu for the VPS space pages, shown only when the pid query value is
 * SpaceVPS2016. Page_Load adds a non-selectable title item and calls BindMenu for its children.
 * BindMenu loads the package context and, when it has a VPS group, PrepareVPS2016Menu adds Home,
 * network entries chosen by quotas and by whether virtual networks are enabled, and the audit log.
 * For peer users each entry also needs role access other than None. CreateMenuItem2016 builds each
 * item's localized text and link, and marks it selected when it matches the current control.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;

namespace TalleRex.Portal
{
    public partial class VpsMenu : TalleRexModuleBase
    {
        /// <summary>
        /// One page id serves three uses: matching pid, building item links and looking up peer
        /// role access.
        /// </summary>
        private const string PID_SPACE_VPS2016 = "SpaceVPS2016";

        /// <summary>
        /// Lazily filled by Cntx and reused for the rest of the control's lifetime.
        /// </summary>
        PackageContext cntx;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Compared ignoring case, so pid=spacevps2016 also shows the menu.
            bool isTargetPID = string.Equals(Request["pid"], PID_SPACE_VPS2016, StringComparison.InvariantCultureIgnoreCase);

            vpsMenu.Visible = isTargetPID;

            if (vpsMenu.Visible)
            {
                // create top menu item
                MenuItem mi = new MenuItem(locMenuTitle.Text);
                // The title item only groups the entries and cannot be clicked.
                mi.Selectable = false;
                menu.Items.Add(mi);

                BindMenu(mi.ChildItems);
            }
        }

        /// <summary>
        /// The setter ignores its value; the package id always comes from PanelSecurity.
        /// </summary>
        public virtual int PackageId
        {
            get { return PanelSecurity.PackageId; }
            set { }
        }

        public virtual int ItemID
        {
            get { return PanelRequest.ItemID; }
            set { }
        }

        public virtual PackageContext Cntx
        {
            get
            {
                // Loaded from the package helper on first access only.
                if (cntx == null)
                    cntx = PackagesHelper.GetCachedPackageContext(PackageId);
                return cntx;
            }
        }

        public void BindMenu(MenuItemCollection items)
        {
            // Without a positive package id the menu stays with just its title.
            if (PackageId <= 0)
                return;

            if (Cntx.Groups.ContainsKey("VPS"))
                PrepareVPS2016Menu(items, Cntx);
        }

        public static void PrepareVPS2016Menu(MenuItemCollection vpsItems, PackageContext cntx)
        {
            // Admin status is read from the effective user's role and gates the management network
            // and the package 1 case below.
            bool isPlatformAdminRole = PanelSecurity.EffectiveUser.Role == UserRole.Administrator;


            #region VPS Menu
            
            // Peers see Home only with some role access to the VPS page; other users always see
            // it.
            if (PanelSecurity.LoggedUser.IsPeer)
            {
                if (PeerRoleHelper.GetRoleAccess(PID_SPACE_VPS2016, "") != RoleAccessType.None)
                    vpsItems.Add(CreateMenuItem2016("VPSHome"));
            }
            else
            {
                vpsItems.Add(CreateMenuItem2016("VPSHome"));
            }
            
            #endregion


            #region Virtual Networks
            // Asked through cntx.Cache under the IsVirtualNetworkEnabled key with the service call
            // as the factory; a null context gives false.
            bool isVirtualNetworkEnabled = cntx?.Cache("IsVirtualNetworkEnabled", () =>
            {
                return ES.Services.VPS2016.IsVirtualNetworkEnabled(cntx.Package.PackageId);
            }) ?? false;


            // Without virtual networks, external, management and private networks are offered
            // separately. With them, one VirtualNetwork entry stands for them when its quota is
            // non-zero.
            if (!isVirtualNetworkEnabled)
            {
                // External network needs a quota that is present and not exhausted, or package id
                // 1 viewed by an administrator.
                if ((cntx.Quotas.ContainsKey("VPS2016.ExternalNetworkEnabled")
                    && !cntx.Quotas["VPS2016.ExternalNetworkEnabled"].QuotaExhausted)
                    || (PanelSecurity.PackageId == 1 && isPlatformAdminRole))
                {
                   if (PanelSecurity.LoggedUser.IsPeer)
                    {
                        if (PeerRoleHelper.GetRoleAccess(PID_SPACE_VPS2016, "vdc_external_network") != RoleAccessType.None)
                            vpsItems.Add(CreateMenuItem2016("ExternalNetwork", "vdc_external_network"));
                    }
                    else
                    {
                        vpsItems.Add(CreateMenuItem2016("ExternalNetwork", "vdc_external_network"));
                    }
                }


                // Management network needs administrator role as well as a present, unexhausted
                // quota.
                if (isPlatformAdminRole
                    && cntx.Quotas.ContainsKey("VPS2016.ManagementNetworkEnabled")
                    && !cntx.Quotas["VPS2016.ManagementNetworkEnabled"].QuotaExhausted)
                {
                    if (PanelSecurity.LoggedUser.IsPeer)
                    {
                        if (PeerRoleHelper.GetRoleAccess(PID_SPACE_VPS2016, "vdc_management_network") != RoleAccessType.None)
                            vpsItems.Add(CreateMenuItem2016("ManagementNetwork", "vdc_management_network"));
                    }
                    else
                    {
                        vpsItems.Add(CreateMenuItem2016("ManagementNetwork", "vdc_management_network"));
                    }
                }


                if (cntx.Quotas.ContainsKey("VPS2016.PrivateNetworkEnabled")
                    && !cntx.Quotas["VPS2016.PrivateNetworkEnabled"].QuotaExhausted)
                {
                    if (PanelSecurity.LoggedUser.IsPeer)
                    {
                        if (PeerRoleHelper.GetRoleAccess(PID_SPACE_VPS2016, "vdc_private_network") != RoleAccessType.None)
                            vpsItems.Add(CreateMenuItem2016("PrivateNetwork", "vdc_private_network"));
                    }
                    else
                    {
                        vpsItems.Add(CreateMenuItem2016("PrivateNetwork", "vdc_private_network"));
                    }
                }
            }
            else if (cntx.Quotas.ContainsKey("VPS2016.NumberOfVirtualNetworks")
                && cntx.Quotas["VPS2016.NumberOfVirtualNetworks"].QuotaAllocatedValue != 0)
            {
                // Reached only when the NumberOfVirtualNetworks quota exists and its allocated
                // value is not 0.
                if (PanelSecurity.LoggedUser.IsPeer)
                {
                    if (PeerRoleHelper.GetRoleAccess(PID_SPACE_VPS2016, "vdc_virtual_network") != RoleAccessType.None)
                        vpsItems.Add(CreateMenuItem2016("VirtualNetwork", "vdc_virtual_network"));
                }
                else
                {
                    vpsItems.Add(CreateMenuItem2016("VirtualNetwork", "vdc_virtual_network"));
                }
            }
            #endregion

            #region Audit Logs
            // Audit log is always offered to non-peers and to peers with some access to it.
            if (PanelSecurity.LoggedUser.IsPeer)
            {
                if (PeerRoleHelper.GetRoleAccess(PID_SPACE_VPS2016, "vdc_audit_log") != RoleAccessType.None)
                    vpsItems.Add(CreateMenuItem2016("AuditLog", "vdc_audit_log"));
            }
            else
            {
                vpsItems.Add(CreateMenuItem2016("AuditLog", "vdc_audit_log"));
            }
            #endregion
        }

        protected static MenuItem CreateMenuItem2016(string text, string key = "")
        {
            MenuItem mi = new MenuItem();
            mi.Text = PortalUtils.GetSharedLocalizedString("TalleRex", "Text." + text);
            // Links to the VPS page for the current package, with ctl set to the key; Home has an
            // empty key and so gets an empty ctl.
            mi.NavigateUrl = PortalUtils.NavigatePageURL(PID_SPACE_VPS2016, "SpaceID", Utils.GetCurrentPackageId().ToString(),
                "ctl=" + key,
                "moduleDefId=VPS2016");

            if (PortalUtils.CurrentPageId == PID_SPACE_VPS2016)
            {
                // An item is selected when ctl equals its key. Home, with an empty key, is also
                // selected when ctl is empty or is a server page, so ctl=vps_config highlights
                // Home.
                if (PortalUtils.CurrentCtl == key
                    || ((string.IsNullOrEmpty(PortalUtils.CurrentCtl) && string.IsNullOrEmpty(key)) || (string.IsNullOrEmpty(key) && (
                        PortalUtils.CurrentCtl == "vdc_create_server"
                        || PortalUtils.CurrentCtl == "vdc_create_server_by_template"
                        || PortalUtils.CurrentCtl == "vdc_import_server"
                        || PortalUtils.CurrentCtl == "vps_general"
                        || PortalUtils.CurrentCtl == "vps_config"
                        || PortalUtils.CurrentCtl == "vps_dvd"
                        || PortalUtils.CurrentCtl == "vps_snapshots"
                        || PortalUtils.CurrentCtl == "vps_network"
                        || PortalUtils.CurrentCtl == "vps_replication"
                        || PortalUtils.CurrentCtl == "vps_audit_log"))))

                    mi.Selected = true;
            }

            return mi;
        }
    }
}
