/*
 * Builds the paged IP-address grid for a hosting space. GetPackageIPAddresses sets the page size
 * and asks VirtualMachines2016Helper for one page of addresses and for the matching total. It then
 * turns each address into a row through Map. Map picks the columns from the selected pool, the
 * filter's manage flag and the selected user's role, so the cells it emits must line up with the
 * grid's header. The two URL helpers build the item edit link and the space home link that Map
 * puts in cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Code;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.UserControls;

namespace TalleRex.Portal.Code.DataTableData.UserControls
{
    public class PackageIPAddressesDataTable : PageControlDataTable
    {
        /// <summary>
        /// Created once per instance in the constructor and used for both the page query and the
        /// count query.
        /// </summary>
        private readonly VirtualMachines2016Helper _helper;

        public PackageIPAddressesDataTable()
        {
            _helper = new VirtualMachines2016Helper();
        }

        public PageDataTableModel GetPackageIPAddresses(PackageIPAddressesFilter filter)
        {

            // paging params
            filter.PageSize = UserPageSize(filter.PageSize);

            // The query is wrapped in % on both sides as a LIKE-style contains pattern, so a
            // search for 10.0 becomes %10.0% and matches any value containing it; PoolValue is
            // cast straight to IPAddressPool.
            var items = _helper.GetPackageIPAddresses(filter.SpaceID, (IPAddressPool) filter.PoolValue, filter.FilterColumn,
                $"%{filter.Query}%", filter.SortColumnWay,
                filter.PageSize.Value, filter.StartRowIndex);

            // The count uses the same space, pool, column and pattern as the page query but no
            // sort or paging, giving the total the pager needs.
            int totalItems = _helper.GetPackageIPAddressesCount(filter.SpaceID, (IPAddressPool) filter.PoolValue,
                filter.FilterColumn,
                $"%{filter.Query}%");

            var rows = items.Select(x => Map(x, filter)).ToList();

            return new PageDataTableModel(new PageDataTabelPagingModel()
            {
                TotalItems = totalItems,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            }, rows);
        }

        private PageDataTableRowModel Map(PackageIPAddress address, PackageIPAddressesFilter filter)
        {
            // True only for the two global dedicated pools; those pools add the default gateway
            // and primary columns to every row.
            var isNotAdmin = filter.PoolValue == (Int32) IPAddressPool.GlobalDedicatedVPS2012
                             || filter.PoolValue == (Int32) IPAddressPool.GlobalDedicateVirtualMachines;

            // Rows for a selected user with role User leave out the package and owner columns.
            var isUser = PanelSecurity.SelectedUser.Role == UserRole.User;

            var result = new PageDataTableRowModel();

            result.Cells = new List<PageDataTableCellModel>();

            // The selection checkbox carries PackageAddressID as its value and appears only when
            // the filter allows managing.
            if (filter.ManageAllowedValue)
            {
                PageDataTableCellModel chkSelectModel = new DataTableHelper().AddInput("chkSelect", address.PackageAddressID.ToString(), x =>
                {
                    x.WithInputType("checkbox");
                }).Build();

                result.Cells.Add(chkSelectModel);
            }

            // common line items
            PageDataTableCellModel externalIpAddressModel = new DataTableHelper().AddText(address.ExternalIP ?? string.Empty).Build();
            result.Cells.Add(externalIpAddressModel);

            PageDataTableCellModel internalIpAddressModel = new DataTableHelper().AddText(address.InternalIP ?? string.Empty).Build();
            result.Cells.Add(internalIpAddressModel);

            if (isNotAdmin)
            {
                PageDataTableCellModel defaultGatewayModel = new DataTableHelper().AddText(address.DefaultGateway ?? string.Empty).Build();
                result.Cells.Add(defaultGatewayModel);
            }

            // The edit link is built against the panel's current package, not the address's own
            // package; see GetItemEditUrl.
            PageDataTableCellModel itemNameModel = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(GetItemEditUrl(address.ItemId.ToString(), filter)), x =>
            {
                x.WithText(address.ItemName ?? string.Empty);
            }).Build();
            result.Cells.Add(itemNameModel);

            if (isNotAdmin)
            {
                if (address.IsPrimary)
                {
                    PageDataTableCellModel primaryIcon = new DataTableHelper().AddImage("App_Themes/Default/images/Exchange/checkbox.png").Build();
                    result.Cells.Add(primaryIcon);
                }
                else
                {
                    // A blank cell keeps the column count aligned for non-primary addresses. With
                    // every optional column on, a row has eight cells (checkbox, external,
                    // internal, gateway, item, primary, package, user); with none on, it has
                    // three.
                    PageDataTableCellModel emptyModel = new DataTableHelper().AddText("").Build();
                    result.Cells.Add(emptyModel);
                }
            }

            if (!isUser)
            {
                // Links to the home page of the package that owns the address, using that row's
                // PackageId rather than the panel's current package.
                PageDataTableCellModel packageLinkModel = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(GetSpaceHomeUrl(address.PackageId.ToString(), filter.SpaceHomeControlValue, filter.Pid, filter.Mid)), x =>
                {
                    x.WithText(address.PackageName ?? string.Empty);
                }).Build();
                result.Cells.Add(packageLinkModel);

                PageDataTableCellModel userNameModel = new DataTableHelper().AddText(address.UserName ?? string.Empty).Build();
                result.Cells.Add(userNameModel);
            }

            return result;
        }

        public string GetItemEditUrl(string itemID, PackageIPAddressesFilter filter)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                filter.EditItemControlValue, filter.Pid, filter.Mid, "ItemID=" + itemID);
        }

        public string GetSpaceHomeUrl(string spaceId, string ctl, string pid, int mid)
        {
            return EditUrl("SpaceID", spaceId, ctl, pid, mid);
        }
    }
}
