/*
 * Turns one page of location IP addresses into grid rows. GetAllLocationsIPAddresses sets the
 * filter's page size and asks the helper for a filtered, sorted page. It maps each address through
 * Map and wraps the rows with paging data from the same result. The helper is created once per
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.Portal.Code.DataTableData
{
    public class AllLocationsIPAddressessDataTable : PageControlDataTable
    {
        private readonly LocationIPAddressesHelper _helper;

        public AllLocationsIPAddressessDataTable()
        {
            _helper = new LocationIPAddressesHelper();
        }

        public PageDataTableModel GetAllLocationsIPAddresses(AllLocationsIPAddressessDataTableFilter filter)
        {
            // Assigned back into the filter so the .Value reads below and the paging model all use
            // the same size.
            filter.PageSize = UserPageSize(filter.PageSize);

            // Column, search text and sort are trimmed, and the search text is wrapped in % on
            // both sides, so " 10.0 " is sent as "%10.0%" and a null query as "%%".
            var list = _helper.GetAllLocationsIPAddressesPaged(filter.SpaceID, filter.ItemID, filter.FilterColumn?.Trim(), "%" + filter.Query?.Trim() + "%", filter.SortColumnWay?.Trim(),
                filter.PageSize.Value, filter.StartRowIndex, filter.FilterDdlLocation);

            var mappedList = list.Items.ToList().Select(x => this.Map(x, filter)).ToList();

            // TotalItems comes from the result's Count while the rows come from its Items, so the
            // pager uses the helper's total rather than the size of this page.
            return new PageDataTableModel(new PageDataTabelPagingModel { TotalItems = list.Count, Page = filter.Page, PageSize = filter.PageSize.Value }, mappedList);
        }

        /// <summary>
        /// Builds one row whose Add calls set the column order: checkbox, external IP as an edit
        /// link, internal IP, gateway, subnet mask, location name, comments. Null text becomes an
        /// empty string.
        /// </summary>
        private PageDataTableRowModel Map(PackageIPAddress address, AllLocationsIPAddressessDataTableFilter filter)
        {
            var line = new PageDataTableRowModel { Cells = new List<PageDataTableCellModel>() };

            line.Cells.Add(new DataTableHelper()
                .AddInput("cbSelectedAddressesIds", address.PackageAddressID.ToString(), x => x.WithInputType("checkbox"))
                .Build());
            
            var linkCell = new DataTableHelper()
                .AddLink(OrganizationUsersHelper.GetLocationIPAddressEditURL(address.AddressID, address.PackageAddressID),
                    x => x.WithText(address.ExternalIP ?? string.Empty))
                .Build();

            line.Cells.Add(linkCell);

            var ipAddressCell = new DataTableHelper().AddText(address.InternalIP ?? string.Empty, bold: true)
                .Build();
            line.Cells.Add(ipAddressCell);

            var getawayCell = new DataTableHelper().AddText(address.DefaultGateway ?? string.Empty, bold: true)
                .Build();
            line.Cells.Add(getawayCell);

            var subnetCell = new DataTableHelper().AddText(address.SubnetMask ?? string.Empty, bold: true)
                .Build();
            line.Cells.Add(subnetCell);

            var locationNameCell = new DataTableHelper().AddText(address.LocationName ?? string.Empty, bold: true)
                .Build();

            line.Cells.Add(locationNameCell);

         
            var commentsCell = new DataTableHelper().AddText(address.Comments ?? string.Empty, bold: true)
                .Build();

            line.Cells.Add(commentsCell);





            return line;

        }



    }
}
