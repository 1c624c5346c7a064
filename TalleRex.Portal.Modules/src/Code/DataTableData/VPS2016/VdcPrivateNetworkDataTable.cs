/*
 * Builds the paged table of private IP addresses for a space through VirtualMachines2016Helper.
 * GetPackagePrivateIPAddresses runs a page query and a separate count query with the same column
 * and the same "%"-wrapped query text, so the total covers all matches rather than one page. Each
 * address then becomes a three-cell row: address, server link and primary marker.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.VPS2016;

namespace TalleRex.Portal.Code.DataTableData.VPS2016
{
    /// <summary>
    /// Representation of Vdc level Ip addresses data.
    /// </summary>
    public class VdcPrivateNetworkDataTable : PageControlDataTable
    {
        /// <summary>
        /// One helper is created per instance in the constructor and used for both queries.
        /// </summary>
        private readonly VirtualMachines2016Helper _helper;

        public VdcPrivateNetworkDataTable()
        {
            _helper = new VirtualMachines2016Helper();
        }

        #region Methods

        public PageDataTableModel GetPackagePrivateIPAddresses(VdcPrivateNetworkFilter filter)
        {
            filter.PageSize = UserPageSize(filter.PageSize);

            // For this helper, page size is passed before the start row index.
            var items = _helper.GetPackagePrivateIPAddresses(filter.SpaceID,
                filter.FilterColumn,
                "%" + filter.Query + "%",
                filter.SortColumnWay,
                filter.PageSize.Value,
                filter.StartRowIndex);

            // The count must use the same column and pattern as the page query, or the pager total
            // will not match the listed rows.
            int total = _helper.GetPackagePrivateIPAddressesCount(filter.SpaceID,
                filter.FilterColumn,
                "%" + filter.Query + "%");

            var mappedItems = items.Select(x => Map(x, filter)).ToList();
            return new PageDataTableModel(new PageDataTabelPagingModel() { TotalItems = total, Page = filter.Page, PageSize = filter.PageSize.Value }, mappedItems);
        }

        /// <summary>
        /// Null IPAddress or ItemName values are shown as empty text.
        /// </summary>
        private PageDataTableRowModel Map(PrivateIPAddress item, VdcPrivateNetworkFilter filter)
        {
            var row = new PageDataTableRowModel
            {
                Cells = new List<PageDataTableCellModel>()
            };

            PageDataTableCellModel cell1 = new DataTableHelper().AddText(item.IPAddress ?? string.Empty, isEncoded: true).Build();
            row.Cells.Add(cell1);

            PageDataTableCellModel cell2 = new DataTableHelper().AddLink(GetServerEditUrl(item.ItemId.ToString(), filter),
                             x => x.WithText(item.ItemName ?? string.Empty)).Build();
            row.Cells.Add(cell2);

            // The checkbox image cell is built for every item but added only for the primary
            // address. Other items get an empty text cell, keeping three cells per row.
            PageDataTableCellModel cell3 = new DataTableHelper().AddImage(PortalUtils.GetThemedImage("Exchange/checkbox.png")).Build();
            if (item.IsPrimary)
                row.Cells.Add(cell3);
            else
                row.Cells.Add(new DataTableHelper().AddText(string.Empty, isEncoded: true).Build());


            return row;
        }

        /// <summary>
        /// Returns an absolute URL to the "vps_general" page for the item in the current package,
        /// so callers need no further conversion.
        /// </summary>
        public string GetServerEditUrl(string itemID, VdcPrivateNetworkFilter filter)
        {
            return VirtualPathUtility.ToAbsolute(EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                "vps_general", filter.Pid, filter.Mid, "ItemID=" + itemID));
        }

        #endregion
    }
}
