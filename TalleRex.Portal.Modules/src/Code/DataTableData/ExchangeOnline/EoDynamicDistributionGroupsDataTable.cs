/*
 * Builds one page of the Exchange Online dynamic distribution groups table for the current item.
 * It fetches every group for PanelRequest.ItemID, narrows the list by the filter's column and
 * query, records the count, sorts, and then cuts out one page. Each remaining group becomes a row
 * with a link, an email cell and a delete command. The order matters: counting after filtering
 * gives the filtered total, and sorting before Skip/Take makes each page a slice of the sorted
 * list rather than a sorted page.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.Portal.Code.DataTableData.ExchangeOnline
{
    public class EoDynamicDistributionGroupsDataTable : PageControlDataTable
    {
        public PageDataTableModel GetExchangeOnlineDynamicDistributionGroups(EoDynamicDistributionGroupsFilter filter)
        {
            // The normalized size replaces the filter's value, so Take and the paging model below
            // can both read PageSize.Value.
            filter.PageSize = UserPageSize(filter.PageSize);

            // The whole list for the item is loaded here; filtering, sorting and paging all happen
            // in memory afterwards.
            var data = ES.Services.ExchangeOnline.GetExchangeOnlineDynamicDistributionGroups(PanelRequest.ItemID);

            FilterData(ref data, filter);

            // Counted after filtering, so TotalItems is the filtered total, e.g. 50 groups with
            // 3 matching the query report 3.
            int totalItemsCount = data.Length;
            SortData(ref data, filter);

            // get paged data
            data = data
                .Skip(filter.StartRowIndex)
                .Take(filter.PageSize.Value)
                .ToArray();

            var rows = Map(data);

            return new PageDataTableModel(pagin: new PageDataTabelPagingModel() { TotalItems = totalItemsCount, Page = filter.Page, PageSize = filter.PageSize.Value }, rows: rows);
        }

        /// <summary>
        /// Produces three cells per group: the display name linked to the group's display URL, the
        /// primary email, and a delete command whose argument is the group Id.
        /// </summary>
        private List<PageDataTableRowModel> Map(ExchangeOnlineDynamicDistributionGroup[] table)
        {
            var rows = new List<PageDataTableRowModel>();

            // A null array yields an empty row list rather than an exception.
            if(table == null)
            {
                return rows;
            }

            foreach (var tableRow in table)
            {
                var row = new PageDataTableRowModel();

                row.Cells.Add(
                    new DataTableHelper()
                        .AddLink(OrganizationUsersHelper.GetExchangeOnlineDynamicDistributionGroupDisplayUrl(tableRow.Id), x => x.WithText(tableRow.DisplayName))
                        .Build()
                    );

                row.Cells.Add(
                    new DataTableHelper()
                        .AddText(tableRow.PrimaryEmailAddress)
                        .Build()
                    );

                // The confirmation text quotes the display name so the user sees which list will
                // be deleted.
                var builder = new DataTableHelper()
                    .AddRowCommand("DeleteItem", tableRow.Id.ToString(), x => x.WithConfirmation("Are you sure you want to delete selected dynamic distribution list \"" + tableRow.DisplayName + "\"?").WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif")).WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", "eo_dynamic_distribution_lists")));

                row.Cells.Add(builder.Build());

                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// Sorts only when both SortColumn and SortWay are non-blank, and matches column names
        /// without regard to case. Any SortWay other than "desc" sorts ascending. An unrecognized
        /// column leaves the order as fetched.
        /// </summary>
        private void SortData(ref ExchangeOnlineDynamicDistributionGroup[] data, EoDynamicDistributionGroupsFilter filter)
        {
            if (string.IsNullOrWhiteSpace(filter.SortColumn) || string.IsNullOrWhiteSpace(filter.SortWay))
            {
                return;
            }

            var fiterColumn = filter.SortColumn.ToLower();
            var sortWay = filter.SortWay.ToLower();

            switch (fiterColumn)
            {
                case "emailaddress":
                    data = sortWay == "desc" ? data.OrderByDescending(x => x.PrimaryEmailAddress).ToArray() : data.OrderBy(x => x.PrimaryEmailAddress).ToArray();
                    break;
                case "displayname":
                    data = sortWay == "desc" ? data.OrderByDescending(x => x.DisplayName).ToArray() : data.OrderBy(x => x.DisplayName).ToArray();
                    break;
            }
        }

        /// <summary>
        /// Keeps the groups whose chosen field contains the query as a case-insensitive substring;
        /// for example, query "Sales" matches "All-Sales Team". A blank column or query, or an
        /// unrecognized column, leaves the data unchanged.
        /// </summary>
        private void FilterData(ref ExchangeOnlineDynamicDistributionGroup[] data, EoDynamicDistributionGroupsFilter filter)
        {
            if (string.IsNullOrWhiteSpace(filter.FilterColumn) || string.IsNullOrWhiteSpace(filter.Query))
            {
                return;
            }

            var fiterColumn = filter.FilterColumn.ToLower();
            var query = filter.Query.ToLower();

            switch (fiterColumn)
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
