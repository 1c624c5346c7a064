/*
 * Builds one page of a grid of Exchange accounts for the selected hosting item, taking the rows
 * and the total count from ExchangeHelper with the same item, type argument and search filter,
 * then turning each account into a row of cells. The page size is settled first and reused for
 * both the query and the paging model. Each row links to the list settings editor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Providers.HostedSolution;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.Portal.Code.DataTableData
{
    public class ExchangeDistributionListsDataTable : PageControlDataTable
    {
        private readonly ExchangeHelper _helper;

        public ExchangeDistributionListsDataTable() 
        {
            _helper = new ExchangeHelper();
        }

        public PageDataTableModel GetExchangeAccountsPage(ExchangeDistributionListsFilter filter)
        {
            var accountId = PanelSecurity.SelectedUserId;

            // UserPageSize replaces the requested size before use, so the query and the returned
            // paging model agree on it.
            filter.PageSize = UserPageSize(filter.PageSize);

            var table = _helper.GetExchangeAccountsPaged(filter.ItemID, "3", filter.FilterColumn, filter.Query,
                filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay, false, filter.DdlLocation, false);

            // Counts with the same item, type argument and search filter but without paging, so
            // TotalItems covers every match, not just this page.
            var count = _helper.GetExchangeAccountsPagedCount(filter.ItemID, "3", filter.FilterColumn, filter.Query);

            // The filter is passed along so each row can build its edit link and tooltip from Pid,
            // Mid and Ctl.
            var users = table.Select(x => Map(x, filter)).ToList();

            return new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = count,
                    Page = filter.Page,
                    PageSize = filter.PageSize.Value
                }, users
                );
        }

        /// <summary>
        /// Cells are positional: a selection checkbox holding the account id, a link showing the
        /// display name, the primary email, and a delete command carrying the account id behind a
        /// confirmation prompt.
        /// </summary>
        private PageDataTableRowModel Map(ExchangeAccount user, ExchangeDistributionListsFilter filter)
        {
            var row = new PageDataTableRowModel();

            var cell = new DataTableHelper()
                .AddInput("SelectedUsersIds", user.AccountId.ToString(), x => { x.WithInputType("checkbox"); })
                .Build();

            var cell1 = new DataTableHelper()
                .AddLink(VirtualPathUtility.ToAbsolute(GetListEditUrl(user.AccountId.ToString(), filter.Pid, filter.Mid)),
                    x =>
                    {
                        x.WithText(user.DisplayName);
                    })
                .Build();

            var cell2 = new DataTableHelper()
                .AddText(user.PrimaryEmailAddress)
                .Build();

            var cell3 = new DataTableHelper()
                .AddRowCommand("DeleteItem", user.AccountId.ToString(), x =>
                {
                    x
                        .WithConfirmation("Remove this item?")
                        .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                        .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", filter.Ctl));
                })
                .Build();

            row.Cells = new List<PageDataTableCellModel>()
            {
                cell,
                cell1,
                cell2,
                cell3
            };

            return row;
        }

        /// <summary>
        /// The space and item ids come from the current panel context, not from the filter; only
        /// the account id, pid and mid come from the caller.
        /// </summary>
        public string GetListEditUrl(string accountId, string pid, int mid)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                "dlist_settings", pid, mid, 
                $"AccountID={accountId}",
                $"ItemID={PanelRequest.ItemID.ToString()}"
                );
        }
    }
}
