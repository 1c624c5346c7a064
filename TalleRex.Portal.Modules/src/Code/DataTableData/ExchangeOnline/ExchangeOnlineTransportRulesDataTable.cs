/*
 * Produces a filtered, sorted and paged table of transport rules for the current panel item.
 * GetExchangeOnlineTransportRules loads all rules through ES.Services, narrows them with
 * FilterData, records the count, orders them with SortData, and then cuts out the requested page
 * before Map builds the rows. FilterData and SortData work in memory and replace the array through
 * ref parameters. The sequence filter, count, sort, page matters: paging before sorting would
 * order only the rows already on the page. Each row has five cells: a selection checkbox, a
 * read-only enabled checkbox, a name link, the priority and a delete command.
 */
namespace TalleRex.Portal.Code.DataTableData.ExchangeOnline
{
    using System.Collections.Generic;
    using System.Linq;
    using global::TalleRex.Portal.Code.DataTableData.Helpers;
    using ExchangeOnlineTransportRule = global::TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineTransportRule;
    using global::TalleRex.WebPortal.Code;
    using global::TalleRex.WebPortal.Models;
    using global::TalleRex.WebPortal.Models.Filters.ExchangeOnline;

    public class ExchangeOnlineTransportRulesDataTable : PageControlDataTable
    {
        public PageDataTableModel GetExchangeOnlineTransportRules(ExchangeOnlineTransportRulesFilter filter)
        {
            filter.PageSize = this.UserPageSize(filter.PageSize);

            ExchangeOnlineTransportRule[] data = ES.Services.ExchangeOnline.GetTransportRules(PanelRequest.ItemID, true);
            this.FilterData(ref data, filter);
            // The total is taken after filtering, so TotalItems counts only the rules that match
            // the query.
            var totalRows = data.Length;
            this.SortData(ref data, filter);

            // The page is cut from the sorted array. For example, StartRowIndex 20 and PageSize 10
            // with 25 matching rules yields rules 21 to 25, five rows, while TotalItems stays 25.
            // A start index past the end yields no rows.
            data = data
                .Skip(filter.StartRowIndex)
                .Take(filter.PageSize.Value)
                .ToArray();

            var rows = this.Map(data);
            return new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = totalRows,
                    Page = filter.Page,
                    PageSize = filter.PageSize.Value
                },
                rows);
        }

        private IEnumerable<PageDataTableRowModel> Map(ExchangeOnlineTransportRule[] table)
        {
            List<PageDataTableRowModel> rowModel = new List<PageDataTableRowModel>();
            if (table == null)
            {
                return rowModel;
            }

            foreach (var tableRow in table)
            {
                var row = new PageDataTableRowModel();
                // The selection checkbox starts unchecked and carries the rule id as its value, so
                // the values posted under cbSelectedTransportRuleIds name the rules the user
                // ticked.
                row.Cells.Add(new DataTableHelper()
                    .AddInput("cbSelectedTransportRuleIds", tableRow.Id.ToString(),
                        x =>
                        {
                            x.WithInputType("checkbox");
                        })
                    .Build());

                // Unlike the selection box, this checkbox's value is the text of Enabled ("True"
                // or "False") rather than the id. It is checked from Enabled and is read-only.
                row.Cells.Add(new DataTableHelper()
                    .AddInput("cbTransportRuleEnabled", tableRow.Enabled.ToString(),
                    x =>
                    {
                        x.IsChecked(tableRow.Enabled)
                            .Readonly(true)
                            .WithInputType("checkbox")
                            .WithCssClass("cynedex-data-table-ignore-checkbox");
                    })
                    .Build());

                row.Cells.Add(new DataTableHelper()
                .AddLink(OrganizationUsersHelper.GetExchangeOnlineTransportRuleDisplayUrl(tableRow.Id), x => x.WithText(tableRow.Name))
                .Build());

                row.Cells.Add(new DataTableHelper()
                    .AddText(tableRow.Priority.ToString(), null, true)
                    .Build());

                // The delete command passes the rule id as text and asks for confirmation before
                // posting.
                var helper = new DataTableHelper()
                    .AddRowCommand("DeleteItem", tableRow.Id.ToString(), x => x.WithConfirmation("Are you sure you want to delete selected transport rule?")
                        .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                        .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", "eo_transport_rules")));
                row.Cells.Add(helper.Build());

                rowModel.Add(row);
            }

            return rowModel;
        }

        private void SortData(ref ExchangeOnlineTransportRule[] data, ExchangeOnlineTransportRulesFilter filter)
        {
            // A column and a direction are both required. If either is blank, the rules keep the
            // order the service returned.
            if (string.IsNullOrWhiteSpace(filter.SortColumn) || string.IsNullOrWhiteSpace(filter.SortWay))
            {
                return;
            }

            switch (filter.SortColumn.ToLower())
            {
                case "name":
                    // Only "desc", in any letter case, sorts in descending order. Any other
                    // direction, such as "up", sorts ascending.
                    data = filter.SortWay.ToLower() == "desc"
                        ? data.OrderByDescending(x => x.Name).ToArray()
                        : data.OrderBy(x => x.Name).ToArray(); 
                    break;

                case "priority":
                    data = filter.SortWay.ToLower() == "desc"
                        ? data.OrderByDescending(x => x.Priority).ToArray()
                        : data.OrderBy(x => x.Priority).ToArray(); 
                    break;

                // Sorting on Enabled orders false before true when ascending.
                case "enabled":
                    data = filter.SortWay.ToLower() == "desc"
                        ? data.OrderByDescending(x => x.Enabled).ToArray()
                        : data.OrderBy(x => x.Enabled).ToArray(); 
                    break;
                // An unknown sort column leaves the order unchanged.
                default:
                    break;
            }
        }

        private void FilterData(ref ExchangeOnlineTransportRule[] data, ExchangeOnlineTransportRulesFilter filter)
        {
            // Filtering needs both a column and a query. If either is blank, every rule is kept.
            if (string.IsNullOrWhiteSpace(filter.FilterColumn) || string.IsNullOrWhiteSpace(filter.Query))
            {
                return;
            }

            // The query is lowercased once and compared with lowercased names, which makes the
            // name match a case-insensitive substring test.
            var query = filter.Query.ToLower();

            switch (filter.FilterColumn.ToLower())
            {
                case "name":
                    data = data.Where(x => x.Name.ToLower().Contains(query)).ToArray();
                    break;

                case "priority":
                    // Priority is matched as text, so the query "1" keeps the priorities 1, 10 and
                    // 21.
                    data = data.Where(x => x.Priority.ToString().Contains(query)).ToArray();
                    break;

                // Any other column, such as "enabled", applies no filter.
                default:
                    break;
            }
        }
    }
}
