/*
 * Lists the IP addresses of the private network adapter on the VPS given by the current request's
 * ItemID, one row per address, without paging. Each row has a selection checkbox whose value is
 * the address id, the address text, and a cell that marks the primary address.
 */
using TalleRex.Portal.Code.DataTableData.Interfaces.VPS2016;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.Virtualization;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Portal.Code.DataTableData.VPS2016
{
    public class VpsDetailsPrivateNetworkDataTable : PageControlDataTable
    {
        public PageDataTableModel GetPrivateNetworkAdapterDetails(SortedPageDataTableFilter filter)
        {
            var adapter = ES.Services.VPS2016.GetPrivateNetworkAdapterDetails(PanelRequest.ItemID);
            // The total is the number of addresses returned, and no page size is set.
            var totalitems = adapter.IPAddresses.Length;
            var list = adapter.IPAddresses.Select(x => Map(x, filter)).ToList();
            return new PageDataTableModel(new PageDataTabelPagingModel { TotalItems = totalitems, Page = filter.Page }, list);
        }

        private PageDataTableRowModel Map(NetworkAdapterIPAddress item, SortedPageDataTableFilter filter)
        {
            var model = new PageDataTableRowModel { Cells = new List<PageDataTableCellModel>() };

            // The checkbox value is the address id, and the checkbox is read-only for the primary
            // address.
            var dataTableModel = new DataTableHelper().AddInput("chkSelect", item.AddressId.ToString(), x => x
                .WithInputType("checkbox")
                .Readonly(item.IsPrimary)).Build();
            model.Cells.Add(dataTableModel);


            var ipModel = new DataTableHelper().AddText(item.IPAddress).Build();
            model.Cells.Add(ipModel);

            // The third cell shows a check image for the primary address and empty text for the
            // others, so every row has three cells.
            DataTableHelper dtHelper = new DataTableHelper();
            if (item.IsPrimary)
            {                
                dtHelper.AddImage("App_Themes/Default/images/Exchange/checkbox.png");
            }
            else
            {                
                dtHelper.AddText("");
            }
            model.Cells.Add(dtHelper.Build());            

            return model;
        }
    }
}
