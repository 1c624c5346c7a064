/*
 * Builds one page of an organization's Exchange dynamic distribution groups for a data table. All
 * groups for the current item are fetched in one call, then filtered, counted, sorted and sliced
 * in memory. Each group on the page becomes a row with three cells: a display-name link, the
 * primary email, and a delete command. The order of steps matters: counting after filtering makes
 * the total match the query, and sorting before slicing makes each page follow the chosen order.
 */
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.PageLinks;
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;
using TalleRex.Providers.HostedSolution;
using TalleRex.Portal.Code.DataTableData.Helpers;

namespace TalleRex.Portal.Code.DataTableData.ExchangeServer
{
    public class ExchangeDynamicDistributionGroupsDataTable : PageControlDataTable
    {
        public PageDataTableModel GetExchangeDynamicDistributionGroups(ExchangeDynamicDistributionGroupsFilter filter)
        {
            // UserPageSize replaces the requested page size, and the result is later read through
            // .Value, so the value set here must not be null.
            filter.PageSize = UserPageSize(filter.PageSize);

            // The server returns every group for the item, so the filter's paging has no effect on
            // this call.
            var accounts = ES.Services.ExchangeServer.GetDynamicDistributionGroups(PanelRequest.ItemID);
            FilterData(ref accounts, filter);
            // Count is taken after filtering, so TotalItems is the number of groups that match
            // the query.
            var count = accounts.Length;
            // Sorting runs on the whole filtered set, so pages stay consistent with one another.
            SortData(ref accounts, filter);

            // With StartRowIndex 20 and PageSize 10, this keeps positions 20 to 29. A start past
            // the end gives an empty page.
            accounts = accounts.Skip(filter.StartRowIndex).Take(filter.PageSize.Value).ToArray();

            var itemRows = Map(accounts);

            return new PageDataTableModel(new PageDataTabelPagingModel()
            {
                TotalItems = count,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            },
                itemRows);
        }

        private List<PageDataTableRowModel> Map(ExchangeDynamicDistributionGroup[] table)
        {
            var rows = new List<PageDataTableRowModel>();

            // A null array produces an empty row list rather than an exception.
            if (table == null)
            {
                return rows;
            }

            foreach (var tableRow in table)
            {
                var row = new PageDataTableRowModel();

                // The name cell links to the group's detail page, keyed by the group Id.
                var _name = new DataTableHelper().AddLink(OrganizationUsersHelper.GetExchangeDynamicDistributionGroupDisplayUrl(tableRow.Id), x => x.WithText(tableRow.DisplayName)).Build();
                row.Cells.Add(_name);

                var _emailAddress = new DataTableHelper().AddText(tableRow.PrimaryEmailAddress).Build();
                row.Cells.Add(_emailAddress);

                // The DeleteItem command carries the group Id as its argument, and the
                // confirmation text quotes the group's display name.
                var _deleteItem = new DataTableHelper().AddRowCommand("DeleteItem", tableRow.Id.ToString(),
                    x => x.WithConfirmation(string.Format("Are you sure you want to delete selected dynamic distribution list \"{0}\"?",
                                                          tableRow.DisplayName))
                        .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                           .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", "dynamic_distribution_lists"))
               );

                row.Cells.Add(_deleteItem.Build());

                rows.Add(row);
            }

            return rows;
        }

        private void SortData(ref ExchangeDynamicDistributionGroup[] data, ExchangeDynamicDistributionGroupsFilter filter)
        {
            // Sorting needs both a column and a direction. If either is blank, the server's order
            // is kept.
            if (string.IsNullOrWhiteSpace(filter.SortColumn) || string.IsNullOrWhiteSpace(filter.SortWay))
            {
                return;
            }

            // Column and direction are lowercased, so "DisplayName" and "DESC" still match. Any
            // direction other than "desc" sorts ascending, and an unknown column leaves the order
            // unchanged.
            var column = filter.SortColumn.ToLower();
            var way = filter.SortWay.ToLower();

            switch (column)
            {
                case "emailaddress":
                    data = way == "desc" ? data.OrderByDescending(x => x.PrimaryEmailAddress).ToArray() : data.OrderBy(x => x.PrimaryEmailAddress).ToArray();
                    break;
                case "displayname":
                    data = way == "desc" ? data.OrderByDescending(x => x.DisplayName).ToArray() : data.OrderBy(x => x.DisplayName).ToArray();
                    break;
            }
        }

        private void FilterData(ref ExchangeDynamicDistributionGroup[] data, ExchangeDynamicDistributionGroupsFilter filter)
        {
            // Filtering needs both a column and a query. Otherwise, every group is kept.
            if (string.IsNullOrWhiteSpace(filter.FilterColumn) || string.IsNullOrWhiteSpace(filter.Query))
            {
                return;
            }

            var column = filter.FilterColumn.ToLower();
            // Matching is a case-insensitive substring test. For example, the query "Sales"
            // becomes "sales" and matches both "Sales Team" and "Presales". An unknown column
            // leaves the data unfiltered.
            var query = filter.Query.ToLower();

            switch (column)
            {
                case "emailaddress":
                    data = data.Where(x => x.PrimaryEmailAddress.ToLower().Contains(query)).ToArray();
                    break;
                case "displayname":
                    data = data.Where(x => x.DisplayName.ToLower().Contains(query)).ToArray();
                    break;
            }
        }
    }
}
