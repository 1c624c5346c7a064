/*
 * Builds one page of the transport rules table for the current item, entirely in memory. All rules
 * are fetched, and each rule's Priority is overwritten with its position in the returned list. The
 * rules are then filtered, counted, sorted and cut to the requested page. Each remaining rule
 * becomes a row with a selection checkbox, a read-only enabled checkbox, a link named after the
 * rule, its priority, and a delete command that asks for confirmation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;
using TalleRex.WebPortal.Tools;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.Code.DataTableData.ExchangeServer
{
    public class ExchangeTransportRulesDataTable : PageControlDataTable
    {
        #region Public Methods

        public PageDataTableModel GetExchangeTransportRules(ExchangeTransportRulesFilter filter)
        {
            filter.PageSize = UserPageSize(filter.PageSize);

            // Every rule for the item is loaded at once. Filtering, sorting and paging then run
            // over this array.
            var dataSource = ES.Services.ExchangeServer.GetTransportRules(PanelRequest.ItemID, true);

            // Priorities are numbered 0, 1, 2 in list order before filtering and sorting. A rule
            // therefore keeps its original position as its priority even after the list is
            // filtered or reordered.
            int index = 0;
            foreach (var rule in dataSource)
            {
                rule.Priority = index;
                index++;
            }

            //filter data
            this.FilterData(ref dataSource, filter);
            // The total is taken after filtering but before paging.
            var totalItems = dataSource.Length;

            //sort data
            this.SortData(ref dataSource, filter);

            // Paging runs after filtering, and totalItems is counted after filtering, so the pager
            // reports only the rules that match the filter.
            dataSource = dataSource.Skip(filter.StartRowIndex).Take((int)filter.PageSize).ToArray();

            // Only the rules on the current page are mapped to rows.
            var mappedModel = this.Map(dataSource);

            return new PageDataTableModel(
            new PageDataTabelPagingModel
            {
                TotalItems = totalItems,
                Page = filter.Page,
                PageSize = (int)filter.PageSize
            }, mappedModel);
        }

        #endregion Public Methods

        #region Private Methodss

        /// <summary>
        /// A null array yields an empty row list rather than an exception.
        /// </summary>
        private IEnumerable<PageDataTableRowModel> Map(ExchangeTransportRule[] table)
        {
            var retModel = new List<PageDataTableRowModel>();

            if (table == null) return retModel;

            foreach (var tableRow in table)
            {
                var row = new PageDataTableRowModel();
                // The selection checkbox carries the rule Id as its value, so checked rows
                // identify rules by Id.
                row.Cells.Add(
                    new global::TalleRex.WebPortal.Code.DataTableHelper()
                    .AddInput("cbSelectedTransportRuleIds", tableRow.Id.ToString(),
                        x => x.WithInputType("checkbox")).Build()
                );
                // The enabled state is shown checked or unchecked but read-only. Its CSS class
                // marks it apart from the selection checkbox.
                row.Cells.Add(
                    new global::TalleRex.WebPortal.Code.DataTableHelper()
                    .AddInput("cbTransportRuleEnabled", tableRow.Enabled.ToString(),
                        x => x.IsChecked(tableRow.Enabled).Readonly(true).WithInputType("checkbox").WithCssClass("cynedex-data-table-ignore-checkbox")).Build()
                );
                row.Cells.Add(
                    new global::TalleRex.WebPortal.Code.DataTableHelper().AddLink(OrganizationUsersHelper.GetExchangeTransportRuleDisplayUrl(tableRow.Id),
                    x => x.WithText(tableRow.Name)
                    ).Build()
                );
                row.Cells.Add(
                    new global::TalleRex.WebPortal.Code.DataTableHelper().AddText(tableRow.Priority.ToString(), null, true).Build()
                );

                // The delete command passes the rule Id and asks for confirmation first.
                var control = new global::TalleRex.WebPortal.Code.DataTableHelper().AddRowCommand("DeleteItem", tableRow.Id.ToString(),
                    x => x.WithConfirmation("Are you sure you want to delete selected transport rule?").WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif")).WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", "transport_rules")));

                row.Cells.Add(control.Build());

                retModel.Add(row);
            }

            return retModel;
        }

        /// <summary>
        /// Nothing is sorted when either the column or the direction is blank. Both are compared
        /// case-insensitively, and any direction other than "desc" sorts ascending. An unknown
        /// column leaves the order unchanged. Sorting by enabled ascending puts false before true.
        /// </summary>
        private void SortData(ref ExchangeTransportRule[] data, ExchangeTransportRulesFilter filter)
        {
            if (string.IsNullOrWhiteSpace(filter.SortColumn) || string.IsNullOrWhiteSpace(filter.SortWay))
            {
                return;
            }

            switch (filter.SortColumn.ToLower())
            {
                case "name":
                    data = filter.SortWay.ToLower() == "desc" ? data.OrderByDescending(x => x.Name).ToArray() : data.OrderBy(x => x.Name).ToArray();
                    break;
                case "priority":
                    data = filter.SortWay.ToLower() == "desc" ? data.OrderByDescending(x => x.Priority).ToArray() : data.OrderBy(x => x.Priority).ToArray();
                    break;
                case "enabled":
                    data = filter.SortWay.ToLower() == "desc" ? data.OrderByDescending(x => x.Enabled).ToArray() : data.OrderBy(x => x.Enabled).ToArray();
                    break;
            }
        }

        /// <summary>
        /// The array is replaced through ref, and nothing changes when the column or the query is
        /// blank. Name matching is a case-insensitive substring test. Priority matches on its
        /// digits, so the query "1" keeps priorities 1, 10 and 21. An unknown column applies no
        /// filter.
        /// </summary>
        private void FilterData(ref ExchangeTransportRule[] data, ExchangeTransportRulesFilter filter)
        {
            if (string.IsNullOrWhiteSpace(filter.FilterColumn) || string.IsNullOrWhiteSpace(filter.Query))
            {
                return;
            }

            var query = filter.Query.ToLower();

            switch (filter.FilterColumn.ToLower())
            {
                case "name":
                    data = data.Where(x => x.Name.ToLower().Contains(query)).ToArray();
                    break;
                case "priority":
                    data = data.Where(x => x.Priority.ToString().Contains(query)).ToArray();
                    break;
            }
        }

        #endregion
    }
}
