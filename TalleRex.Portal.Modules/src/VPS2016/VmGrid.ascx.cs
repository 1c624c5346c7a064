/*
 * Drives a Hyper-V virtual machine grid that lists either one hosting space or, when the requested
 * space ID is zero or negative, machines across all spaces. Page_Load shows or hides template
 * columns and toolbar actions from quota checks and the user's role. The rows come from a separate
 * request to ApiUrl, and GetDataSource builds them from a bound filter. It omits the same columns
 * under matching conditions so that cells line up with headers. Row commands posted back from
 * those cells reach gvServers_RowCommand, which redirects to move or delete pages or detaches the
 * item in place. Quota checks read a Lazy PackageContext, so the package is loaded only when a
 * check needs it.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.Virtualization;
using TalleRex.Portal.Code.DataTableData.DataHandlers.Virtualization;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.Models.Virtualization;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Common.Table;
using TalleRex.WebPortal.Models.Filters.VPS2016;

namespace TalleRex.Portal.VPS2016
{
    public partial class VmGrid : TalleRexControlBase
    {
        /// <summary>
        /// A space ID of zero or less means no single space is chosen, so the grid spans spaces and
        /// shows the owner and package columns.
        /// </summary>
        private bool IsGlobalGrid => PanelRequest.SpaceID <= 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The context is Lazy so it is fetched only if a quota check reads it. In the global
            // grid every check short-circuits on IsGlobalGrid, so the fetch never happens.
            var packageContext = new Lazy<PackageContext>(() => PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId));
            // First throws InvalidOperationException if the template lacks an action or column
            // with the given ID or property name, so the markup must declare every one used here.
            var actions = this.Table.Template.Actions;

            actions.First(x => x.ID == "ActionReplication").Visible = this.IsGlobalGrid || IsReplicationEnabled(packageContext);
            // The PackageId > 0 test short-circuits, so the management check is never made without
            // a package. As a result the global grid never shows Create or Import.
            var isVmManagementAllow = PanelSecurity.PackageId > 0 && VirtualMachines2016Helper.IsVirtualMachineManagementAllowed(PanelSecurity.PackageId);
            actions.First(x => x.ID == "ActionCreate").Visible = isVmManagementAllow;
            // Import also requires the effective user to have the Administrator role.
            actions.First(x => x.ID == "ActionImport").Visible = isVmManagementAllow && PanelSecurity.EffectiveUser.Role == UserRole.Administrator;

            var columns = this.Table.Template.Columns;

            columns.First(o => o.PropertyName == "Username").Visible = this.IsGlobalGrid;
            columns.First(o => o.PropertyName == "PackageName").Visible = this.IsGlobalGrid;
            // The storage column depends only on the Hyper-V storage setting, not on the space or
            // its quotas.
            columns.First(o => o.PropertyName == "StorageSpaceName").Visible = EnterpriseStorageHelper.HyperVStorageEnabled();
            
            // These conditions mirror the ones GetDataSource uses to include or drop each cell,
            // which keeps the header count and the cell count in step.
            columns.First(o => o.PropertyName == "ExternalIP").Visible = this.IsGlobalGrid || IsExternalIpEnabled(packageContext);
            columns.First(o => o.PropertyName == "IPAddress").Visible = this.IsGlobalGrid || IsIpAddressEnabled(packageContext);
            columns.First(o => o.PropertyName == "Replication").Visible = this.IsGlobalGrid || IsReplicationEnabled(packageContext);
            
            actions.First(x => x.ID == "ActionReplication").Visible = this.IsGlobalGrid || Utils.CheckQouta("VPS2016.ReplicationEnabled", packageContext.Value);
            
            // Bound after every visibility flag above has been set, so binding sees the final
            // state.
            Table.DataBind();
        }

        private static bool IsVirtualIpEnabled(Lazy<PackageContext> packageContext)
        {
            return Utils.CheckQouta("VPS2016.NumberOfVirtualNetworks", packageContext.Value);
        }

        private static bool IsIpAddressEnabled(Lazy<PackageContext> packageContext)
        {
            return Utils.CheckQouta("VPS2016.PrivateNetworkEnabled", packageContext.Value);
        }

        private static bool IsExternalIpEnabled(Lazy<PackageContext> packageContext)
        {
            return Utils.CheckQouta("VPS2016.ExternalNetworkEnabled", packageContext.Value);
        }

        private static bool IsReplicationEnabled(Lazy<PackageContext> packageContext)
        {
            return Utils.CheckQouta("VPS2016.ReplicationEnabled", packageContext.Value);
        }

        protected void btnCreate_Click(object sender, EventArgs e)
        {
            // If any VM template exists, the user goes to the template-based creation page;
            // otherwise to the plain one.
            var dialog = ES.Services.VPS2016.AnyVmTemplate() ? "vdc_create_server_by_template" : "vdc_create_server";
            Response.Redirect(PortalControlBase.EditUrlStat("SpaceVPS2016", "VPS2016", "SpaceID", PanelSecurity.PackageId.ToString(), dialog));
        }

        protected void btnImport_Click(object sender, EventArgs e)
        {
            Response.Redirect(PortalControlBase.EditUrlStat("SpaceVPS2016", "VPS2016", "SpaceID", PanelSecurity.PackageId.ToString(), "vdc_import_server"));
        }

        protected void btnReplicaStates_Click(object sender, EventArgs e)
        {
            // ReplicationHidden is assigned by ReplicationVisibility_Load, the sender's Load
            // handler. Control Load events run before postback click events, so the field is set
            // by the time this runs.
            ReplicationHidden.Value = (PackagesHelper.IsQuotaEnabled(PanelSecurity.PackageId, "VPS2016.ReplicationEnabled") ? "true" : "false");
        }

        protected void gvServers_RowCommand(object sender, CommandEventArgs e)
        {
            // Arguments come from the row commands built in GetDataSource: a bare item ID, or
            // "itemID|packageId" for Move.
            if (e.CommandName == "DeleteItem")
            {
                // ParseInt is given 0 as the default for an argument it cannot parse.
                int itemId = Utils.ParseInt(e.CommandArgument.ToString(), 0);

                Response.Redirect(PortalControlBase.EditUrlStat("SpaceVPS2016", "VPS2016", "SpaceID", PanelSecurity.PackageId.ToString(), "vps_tools_delete", "ItemID=" + itemId));
            }
            else if (e.CommandName == "Detach")
            {
                int itemID = Utils.ParseInt(e.CommandArgument.ToString(), 0);
                // Detach happens in place, without a redirect. A negative result is an error code
                // passed to the message box; on success the postback simply completes.
                int result = ES.Services.Packages.DetachPackageItem(itemID);

                if (result < 0)
                {
                    this.messageBox.ShowResultMessage(result);
                    return;
                }
            }
            else if (e.CommandName == "Move")
            {
                // Example: "42|7" gives item 42 and space 7. The second part is the item's own
                // package ID, so the move page opens in its current space. An argument without '|'
                // makes parameters[1] throw IndexOutOfRangeException.
                var parameters = e.CommandArgument.ToString().Split('|');
                int itemID = Utils.ParseInt(parameters[0] , 0);
                int dstSpaceId = Utils.ParseInt(parameters[1], 0);
                
                Response.Redirect(PortalControlBase.EditUrlStat("SpaceVPS2016", "VPS2016", "SpaceID", dstSpaceId.ToString(), "vps_tools_move", "ItemID=" + itemID));
            }
        }

        /// <summary>
        /// Passes the module ID to the client. The parent must be a TalleRexModuleBase, or the cast
        /// yields null and this line throws.
        /// </summary>
        protected void Mid_Load(object sender, EventArgs e)
        {
            (sender as HiddenField).Value = (this.Parent as TalleRexModuleBase).Module.ModuleId.ToString();
        }

        protected void ReplicationVisibility_Load(object sender, EventArgs e)
        {
            // Keeps a reference to the hidden field so that btnReplicaStates_Click can write to it
            // later in the same request.
            ReplicationHidden = (sender as HiddenField); 
        }

        /// <summary>
        /// Every record URL targets the VPS2016 module on the SpaceVPS2016 page; extra parameters
        /// such as "ItemID=5" are passed through unchanged.
        /// </summary>
        private static string GetRecordEditUrl(string keyName, string keyValue, string controlKey,
                params string[] additionalParams)
        {
            return PortalControlBase.EditUrlStat("SpaceVPS2016", "VPS2016", keyName, keyValue, controlKey, additionalParams);
        }

        private static string GetServerEditUrl(string itemID, int packageId, VdcHomeFilter filter)
        {
            // Opens the item's vps_general page inside its package, returned as an absolute
            // virtual path for the client.
            return VirtualPathUtility.ToAbsolute(GetRecordEditUrl("SpaceID", packageId.ToString(), "vps_general",
                "ItemID=" + itemID));
        }

        private static string GetServerListUrl(int packageId, VdcHomeFilter filter)
        {
            // An empty control key yields the package's VPS list page, which GetDataSource uses as
            // the target of the username link.
            return VirtualPathUtility.ToAbsolute(GetRecordEditUrl("SpaceID", packageId.ToString(), ""));
        }

        private static string GetSpaceHomeUrl(int packageId, VdcHomeFilter filter)
        {
            return VirtualPathUtility.ToAbsolute(PortalControlBase.EditUrlStat("SpaceHome", "SpaceDetails", "SpaceID", packageId.ToString(), ""));
        }

        private static string GetUserHomeUrl(int userId)
        {
            return PortalUtils.GetUserHomePageUrl(userId);
        }

        /// <summary>
        /// _machines is a cache shared by all rows of one request. The first call loads every
        /// machine on the first looked-up item's service; later calls reuse that list and fetch
        /// only their own item. An empty string is returned when the filter hides replication, the
        /// item is missing, or its VM is absent from the cached list.
        /// </summary>
        private static string GetReplicationStatus(int itemID, VdcHomeFilter filter, ref VirtualMachine[] _machines)
        {
            if (!filter.ReplicationVisibility)
            {
                return "";
            }

            if (_machines == null)
            {
                var currentVmItem = ES.Services.VPS2016.GetVirtualMachineItem(itemID);
                _machines = ES.Services.VPS2016.GetVirtualMachinesByServiceId(currentVmItem.ServiceId);
            }

            var vmItem = ES.Services.VPS2016.GetVirtualMachineItem(itemID);

            if (null == vmItem)
            {
                return "";
            }

            // Matched by VirtualMachineId, because _machines holds VirtualMachine objects rather
            // than portal items.
            VirtualMachine m = _machines.FirstOrDefault(v => v.VirtualMachineId == vmItem.VirtualMachineId);

            if (m == null)
            {
                return "";
            }

            return m.ReplicationState.ToString();
        }

        /// <summary>
        /// Null until ReplicationVisibility_Load runs in the current request.
        /// </summary>
        private HiddenField ReplicationHidden;

        /// <summary>
        /// Example: a SpaceID of 0 or -5 sends SpaceId=1, and a SpaceID of 12 sends SpaceId=12.
        /// GetDataSource's filter.SpaceID &lt;= 1 tests treat 1 as the global view.
        /// </summary>
        protected string ApiUrl => $"DataTableHandler.ashx?callMethod=HyperV.Vm.GetDataSource" +
                                   $"&SpaceId={(this.IsGlobalGrid ? 1 : PanelRequest.SpaceID)}";

        public static PageDataTableModel GetDataSource(HttpContext arg)
        {
            var dataSourceWork = new VirtualMachines2016Helper();
            // RestorePageSize runs before PageSize.Value is read, and reading .Value throws
            // InvalidOperationException if the page size is still unset.
            var filter = UsersHelperStatic.RestorePageSize(PageDataTableFilter.Bind<VdcHomeFilter>(arg));
            // The search text is wrapped in % wildcards, so "web" becomes "%web%" and matches
            // anywhere in the filtered column.
            var vmItems = dataSourceWork.GetVirtualMachines(filter.SpaceID, filter.FilterColumn, $"%{filter.Query}%",
                filter.SortColumnWay, filter.PageSize.Value, filter.StartRowIndex);

            // The total row count, used for paging, is fetched separately from the current page of
            // rows.
            var totalMachinesCount = dataSourceWork.GetVirtualMachinesCount(filter.SpaceID, filter.FilterColumn, filter.Query);

            // Captured by the row lambda and passed by ref, so the machine list loaded for the
            // first row is reused by all later rows.
            VirtualMachine[] replicationStatusCache = null;
            var spaceEnabled = EnterpriseStorageHelper.HyperVStorageEnabled();
            // One Lazy serves every row, so the package context is loaded at most once per
            // request.
            var packageContext = new Lazy<PackageContext>(() => PackagesHelper.GetCachedPackageContext(filter.SpaceID));

            // Cells follow the template's column order. Cells for hidden columns are built as null
            // and dropped by the Where, so the rest align with the visible headers. A checkbox
            // stays ticked when its ID is in filter.SelectedVmIds. Move carries
            // "itemID|packageId", while Detach and DeleteItem carry the item ID for
            // gvServers_RowCommand. Select is deferred, so quota checks and replication lookups
            // run only when the rows are enumerated.
            return new PageDataTableModel(filter, totalMachinesCount,
                vmItems.Select(item => new PageDataTableRowModel()
                {
                    Cells = new List<PageDataTableCellModel>()
                    {
                        new DataTableHelper().AddInput("SelectedVmIds", item.ItemID.ToString(),
                            x => x.WithInputType("checkbox")
                                  .IsChecked(filter.SelectedVmIds != null && filter.SelectedVmIds.Contains(item.ItemID.ToString()))).Build(),

                        filter.SpaceID <= 1 ? new DataTableHelper().AddLink(GetServerListUrl(item.PackageId, filter),
                            x => x.WithText(item.Username)
                                  .WithCssClass("text-break-word")).Build() : null,

                        new DataTableHelper().AddImage("App_Themes/Default/images/VPS2012/server.png")
                                             .AddText("&nbsp", null, false)
                                             .AddLink(GetServerEditUrl(item.ItemID.ToString(), item.PackageId, filter), x => x.WithText(item.ItemName ?? string.Empty)).Build(),
                        spaceEnabled ? new DataTableHelper().AddText(item.StorageSpaceName ?? string.Empty, null, true).Build() : null,
                        filter.SpaceID <= 1 || IsExternalIpEnabled(packageContext) ? new DataTableHelper().AddText(item.ExternalIP ?? string.Empty, null, true).Build() : null,
                        filter.SpaceID <= 1 || IsIpAddressEnabled(packageContext) ? new DataTableHelper().AddText(item.IPAddress ?? string.Empty, null, true).Build() : null,
                        filter.SpaceID <= 1 ? new DataTableHelper().AddLink(GetSpaceHomeUrl(item.PackageId, filter),
                            x => x.WithText(item.PackageName ?? string.Empty)).Build() : null,
                        filter.SpaceID <= 1 || IsReplicationEnabled(packageContext) ? new DataTableHelper().AddText(GetReplicationStatus(item.ItemID, filter, ref replicationStatusCache), null, true).Build() : null,
                        new DataTableHelper().AddRowCommand("Move", $"{item.ItemID}|{item.PackageId}",
                                                 x => x.WithConfirmation("Are you sure you want to move this item?")
                                                       .WithText("Move")).AddText("&nbsp", null, false)
                                             .AddRowCommand("Detach", $"{item.ItemID}",
                                                 x => x.WithConfirmation("Are you sure you want to detach this item?")
                                                       .WithText("Detach")).Build(),
                        new DataTableHelper().AddRowCommand("DeleteItem", $"{item.ItemID}",
                            x => x.WithConfirmation("Are you sure you want to delete selected item?")
                                  .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))).Build(),
                    }.Where(o => o != null).ToList()
                }));
        }

        /// <summary>
        /// Relays VmActions results to the message box according to their type; any other type
        /// shows nothing.
        /// </summary>
        protected void actions_ActionFinished(object sender, MessageEventArgs e)
        {
            if (e.Type == MessageBoxType.Error)
            {
                this.messageBox.ShowErrorMessage(e.Message);
            }
            else if (e.Type == MessageBoxType.Warning)
            {
                this.messageBox.ShowWarningMessage(e.Message);
            }
            else if (e.Type == MessageBoxType.Success)
            {
                this.messageBox.ShowSuccessMessage(e.Message);
            }
        }
    }
}
