/*
 * Lists the IP addresses of the external network adapter for the server named by
 * PanelRequest.ItemID. All addresses are fetched in one service call and mapped, with no paging on
 * the server. TotalItems is the array length, and PageSize is left unset. Each row holds a
 * selection checkbox, the address, subnet mask, default gateway and a primary marker.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Providers.Virtualization;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Portal.Code.DataTableData.VPS2016
{
    /// <summary>
    /// Represemtation of virtual server external IP addresses.
    /// </summary>
    public class VpsDetailsNetworkDataTable : PageControlDataTable
    {
        public PageDataTableModel GetExternalNetworkAdapterDetails(SortedPageDataTableFilter filter)
        {
            // The server comes from the request's ItemID, not from the filter, which supplies only
            // the page number.
            NetworkAdapterDetails adapter = ES.Services.VPS2016.GetExternalNetworkAdapterDetails(PanelRequest.ItemID);
            int total = adapter.IPAddresses.Length;

            List<PageDataTableRowModel> itemsResult = adapter.IPAddresses.Select(x => Map(x, filter)).ToList();
            return new PageDataTableModel(new PageDataTabelPagingModel() { TotalItems = total, Page = filter.Page }, itemsResult);
        }

        private PageDataTableRowModel Map(NetworkAdapterIPAddress item, SortedPageDataTableFilter filter)
        {
            var row = new PageDataTableRowModel
            {
                Cells = new List<PageDataTableCellModel>()
            };

            // The checkbox value is the AddressId, and the primary address's checkbox is marked
            // read-only.
            PageDataTableCellModel cell1 = new DataTableHelper()
                .AddInput("chkSelect", item.AddressId.ToString(), x => x.WithInputType("checkbox").Readonly(item.IsPrimary))
                .Build();
            row.Cells.Add(cell1);

            PageDataTableCellModel cell2 = new DataTableHelper()
                .AddText(item.IPAddress, isEncoded: true)
                .Build();
            row.Cells.Add(cell2);

            PageDataTableCellModel cell3 = new DataTableHelper()
                .AddText(item.SubnetMask, isEncoded: true)
                .Build();
            row.Cells.Add(cell3);

            PageDataTableCellModel cell4 = new DataTableHelper()
                .AddText(item.DefaultGateway, isEncoded: true)
                .Build();
            row.Cells.Add(cell4);

            DataTableHelper cell5 = new DataTableHelper();
            // The primary address gets a checkbox image from a fixed theme path, and the other
            // addresses get an empty text cell, so every row has five cells.
            if (item.IsPrimary)
                cell5.AddImage("App_Themes/Default/images/Exchange/checkbox.png");
            else
                cell5.AddText(string.Empty, isEncoded: true);

            row.Cells.Add(cell5.Build());

            return row;
        }
    }
}
