/*
 * Builds the IP address grid for a single location. The helper fetches a page of addresses
 * filtered by space, item, pool, location, column, search text and sort. Map turns each address
 * into a row, and a separate helper call supplies the total for the pager. Each edit link carries
 * the location, item and space as extra query values.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.UserControls;
using System.Web;


namespace TalleRex.Portal.Code.DataTableData
{
    public class LocationIPAddressesDataTable : PageControlDataTable
    {
        private readonly LocationIPAddressesHelper _helper;

        public LocationIPAddressesDataTable()
        {
            _helper = new LocationIPAddressesHelper();
        }

        public PageDataTableModel GetOrganizationLocationIpAddresses(PackageIPAddressesFilter filter)
        {
            filter.PageSize = UserPageSize(filter.PageSize);

            // PoolValue is cast to the IPAddressPool enum. The query is wrapped in % without
            // trimming, so " a" becomes "% a%" and a null query becomes "%%".
            var list = _helper.GetIPAddressesPaged(filter.SpaceID, filter.ItemID, (IPAddressPool)filter.PoolValue, filter.LocationId, filter.FilterColumn, "%" + filter.Query + "%", filter.SortColumnWay,
                filter.PageSize.Value, filter.StartRowIndex);

            // The count call takes no filter values and runs on the same helper after the paged
            // fetch, so the total comes from that helper rather than from this filter.
            var itemsCount = _helper.GetPackageIPAddressesCount();

            var mappedItems = list.ToList().Select(x => this.Map(x, filter)).ToList();

            return new PageDataTableModel(new PageDataTabelPagingModel { TotalItems = itemsCount, Page = filter.Page, PageSize = filter.PageSize.Value }, mappedItems);
        }

        private PageDataTableRowModel Map(PackageIPAddress address, PackageIPAddressesFilter filter)
        {
            var line = new PageDataTableRowModel { Cells = new List<PageDataTableCellModel>() };

            var chkCell = new DataTableHelper()
               .AddInput("chkSelect", address.PackageAddressID.ToString(), x => x.WithInputType("checkbox").WithCssClass("select-id"))
               .Build();

            line.Cells.Add(chkCell);

            // The edit URL keys on AddressID and the location_edit_ip control. tagType and
            // tagTypeId pass TagType.Location and the filter's LocationId, while ItemId comes from
            // PanelRequest rather than the filter.
            var url= EditUrlStat(filter.Pid, filter.Mid, "AddressID",  address.AddressID.ToString(),  "location_edit_ip",
                new []
                {"tagType=" + TagType.Location,
                "tagTypeId=" + filter.LocationId,
                "ItemId=" + PanelRequest.ItemID,
                "SpaceID=" + filter.SpaceID });
            // ToAbsolute turns the application-relative URL into a path rooted at the site, which
            // the link cell then uses as its target.
            var absoluteUrl = VirtualPathUtility.ToAbsolute(url);

            var linkCell = new DataTableHelper()
                .AddLink(absoluteUrl,
                    x => x.WithText(address.ExternalIP ?? string.Empty))
                .Build();

            line.Cells.Add(linkCell);

            var internalIpCell = new DataTableHelper().AddText(address.InternalIP ?? string.Empty, bold: true)
                .Build();

            line.Cells.Add(internalIpCell);

            var getawayCell = new DataTableHelper().AddText(address.DefaultGateway ?? string.Empty, bold: true)
                .Build();

            line.Cells.Add(getawayCell);

            var subnetCell = new DataTableHelper().AddText(address.SubnetMask ?? string.Empty, bold: true)
               .Build();

            line.Cells.Add(subnetCell);

            return line;
        }
    }
}
