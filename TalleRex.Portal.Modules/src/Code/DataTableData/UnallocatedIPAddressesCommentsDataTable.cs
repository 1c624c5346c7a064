/*
 * Produces one page of a table of unallocated IP addresses and their comments, doing the
 * filtering, sorting and paging in memory. GetUnallocatedIPAddresses loads every comment record
 * for the space and item and narrows the set with FilterData. It then records the count, orders
 * the rows with SortData and skips and takes the requested page before Map builds the rows.
 * FilterData and SortData replace the array through a ref parameter. Both leave it unchanged when
 * the column, query or direction is blank or the column is not recognised. Each row has four
 * cells: the address as a link to its edit page, the comment, the last-seen text and the
 * associated-devices text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.Code.Models;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.OS;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.Portal.Code.DataTableData
{
    public class UnallocatedIPAddressesCommentsDataTable : PageControlDataTable
    {
        private readonly LocationIPAddressesHelper _helper;

        public UnallocatedIPAddressesCommentsDataTable()
        {
            _helper = new LocationIPAddressesHelper();
        }

        public PageDataTableModel GetUnallocatedIPAddresses(UnallocatedIPAddressesCommentsDataTableFilter filter)
        {
            // The normalised page size is stored back into the filter because the paging step and
            // the paging model both read filter.PageSize.Value.
            filter.PageSize = UserPageSize(filter.PageSize);

            var ds = _helper.GetUnallocatedIPAddressComments(filter.SpaceID, filter.ItemID);
            FilterData(ref ds, filter);
            // The total is counted after filtering, so TotalItems reports only the rows that
            // match the query.
            var expTotalCount = ds.Length;

            // Sorting runs on the whole filtered set before Skip and Take, so the order covers all
            // matching rows. For example, with StartRowIndex 20 and PageSize 10, rows 21 to 30 of
            // the sorted list are returned.
            SortData(ref ds, filter);
            //prepare paging
            ds = ds.Skip(filter.StartRowIndex).Take(filter.PageSize.Value).ToArray();

            var result = Map(ds);
            return new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = expTotalCount,
                    Page = filter.Page,
                    PageSize = filter.PageSize.Value
                }, result);
        }

        private List<PageDataTableRowModel> Map(UnallocatedIPAddressCommentModel[] table)
        {
            List<PageDataTableRowModel> pageDataTableRows = new List<PageDataTableRowModel>();

            // A null array gives an empty row list instead of an exception.
            if (table == null)
            {
                return pageDataTableRows;
            }

            foreach (var tableRow in table)
            {
                PageDataTableRowModel dataTableRowModel = new PageDataTableRowModel();
                // The first cell links to the edit page built from the record's ID and external
                // IP, and shows the IP as its text.
                dataTableRowModel.Cells.Add(
                    new DataTableHelper().AddLink(OrganizationUsersHelper.GetUnallocatedIPAddresssCommentEditURL(tableRow.ID, tableRow.ExternalIP), x =>
                    {
                        x.WithText(tableRow.ExternalIP);
                    }).Build());

                dataTableRowModel.Cells.Add(
                    new DataTableHelper().AddText(tableRow.Comments).Build());

                dataTableRowModel.Cells.Add(
                    new DataTableHelper().AddText(tableRow.LastSeenFormatted).Build());

                dataTableRowModel.Cells.Add(
                    new DataTableHelper().AddText(tableRow.AssociatedDevicesFormatted).Build());

                pageDataTableRows.Add(dataTableRowModel);
            }
            return pageDataTableRows;
        }
        private void FilterData(ref UnallocatedIPAddressCommentModel[] data, UnallocatedIPAddressesCommentsDataTableFilter filter)
        {
            // A filter needs both a column and a query; if either is blank, all rows are kept.
            if (string.IsNullOrWhiteSpace(filter.FilterColumn) || string.IsNullOrWhiteSpace(filter.Query))
            {
                return;
            }
            string column = filter.FilterColumn.ToLower();
            string query = filter.Query.ToLower();

            switch (column)
            {
                case "externalip":
                    data = data.Where(x => x.ExternalIP.ToLower().Contains(query)).ToArray();
                    break;
                case "comments":
                    data = data.Where(x => x.Comments.ToLower().Contains(query)).ToArray();
                    break;
                case "lastseen":
                    data = data.Where(x => x.LastSeenFormatted.ToLower().Contains(query)).ToArray();
                    break;
                case "associateddevices":
                    data = data.Where(x => x.AssociatedDevicesFormatted.ToLower().Contains(query)).ToArray();
                    break;
                // An unrecognised column returns without changing the data.
                default:
                    return;
            }
        }

        private void SortData(ref UnallocatedIPAddressCommentModel[] data, UnallocatedIPAddressesCommentsDataTableFilter filter)
        {
            // Sorting needs both a column and a direction; otherwise the order from the loaded
            // data is kept.
            if (string.IsNullOrWhiteSpace(filter.SortColumn) || string.IsNullOrWhiteSpace(filter.SortWay))
            {
                return;
            }
            string column = filter.SortColumn.ToLower();
            // Any direction other than "desc", after lower-casing, sorts ascending.
            string direction = filter.SortWay.ToLower();

            // A column that matches none of the cases below leaves the order unchanged.
            switch (column)
            {
                case "externalip":
                    {
                        data = direction == "desc"
                                 ? data.OrderByDescending(o => Version.Parse(string.IsNullOrWhiteSpace(o.ExternalIP) ? "0.0" : o.ExternalIP)).ToArray()
                                 : data.OrderBy(o => Version.Parse(string.IsNullOrWhiteSpace(o.ExternalIP) ? "0.0" : o.ExternalIP)).ToArray();
                        break;
                    }
                case "comments":
                    {
                        data = direction == "desc"
                                 ? data.OrderByDescending(x => x.Comments).ToArray()
                                 : data.OrderBy(x => x.Comments).ToArray();
                        break;
                    }
                case "lastseen":
                    {
                        // This column sorts by the LastSeen value itself, while the filter matches
                        // against LastSeenFormatted.
                        data = direction == "desc"
                                 ? data.OrderByDescending(x => x.LastSeen).ToArray()
                                 : data.OrderBy(x => x.LastSeen).ToArray();
                        break;
                    }
                case "associateddevices":
                    {
                        data = direction == "desc"
                                 ? data.OrderByDescending(x => x.AssociatedDevicesFormatted).ToArray()
                                 : data.OrderBy(x => x.AssociatedDevicesFormatted).ToArray();
                        break;
                    }
            }
        }
    }
}
