/*
 * Builds one page of Exchange contact rows for a paged data table. The page size is resolved and
 * stored on the filter. The helper then returns the requested page of accounts and, in a separate
 * call, the total count, both with the same item, account-type literal, filter column and query.
 * Map turns each account into three cells: an edit link on the display name, the primary email,
 * and a delete command.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Portal.Code.CodeHelpers;
using System.Web.SessionState;
using TalleRex.WebPortal.Enums;
using TalleRex.WebPortal;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.Portal.Code.DataTableData.Tooltips;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Models.TooltipConfiguration;
using TalleRex.Providers.HostedSolution;


namespace TalleRex.Portal.Code.DataTableData
{
    public class ExchangeContactsDataTable : PageControlDataTable
    {
        private readonly ExchangeHelper _helper; 

        public ExchangeContactsDataTable()
        {
            _helper = new ExchangeHelper();
        }

        #region Public Methods

        public PageDataTableModel GetExchangeAccountsPaged(ExchangeContactsFilter filter)
        {
            // PageSize.Value is read later, so the resolved size must be stored here first.
            filter.PageSize = UserPageSize(filter.PageSize);

            // The literal "2" is passed to both this call and the count call, so the total counts
            // the same kind of accounts as the page.
            var accounts = _helper.GetExchangeAccountsPaged(
                filter.ItemID,
                "2",
                filter.FilterColumn,
                filter.Query,
                filter.PageSize.Value,
                filter.StartRowIndex,
                filter.SortColumnWay
                );

            var totalItems = _helper.GetExchangeAccountsPagedCount(
                filter.ItemID, 
                "2",
                filter.FilterColumn,
                filter.Query
                );

            var collection = accounts
               .Select((x) => Map(x, filter)).ToList();

            return new PageDataTableModel(new PageDataTabelPagingModel
            {
                TotalItems = totalItems,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            }, collection);
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Unlike the storage tables, the cells are built first and then set as Cells in one list,
        /// whose order gives name, email and controls.
        /// </summary>
        private PageDataTableRowModel Map(ExchangeAccount account, ExchangeContactsFilter filter)
        {
            var result = new PageDataTableRowModel();

            var nameCell = new DataTableHelper()
                           .AddLink(VirtualPathUtility.ToAbsolute(GetContactEditUrl(account.AccountId.ToString(), filter.Pid, filter.Mid)), x => x.WithText(HttpUtility.HtmlEncode(account.DisplayName)))
                           .Build();

            var emailCell = new DataTableHelper()
                            .AddText(account.PrimaryEmailAddress)
                            .Build();


            var controlsCell = new DataTableHelper()
                               .AddRowCommand("DeleteItem", account.AccountId.ToString(), x => x.WithConfirmation("Remove this item?")
                                                                                                .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                                                                                                .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", filter.Ctl)))
                               .Build();

            result.Cells = new List<PageDataTableCellModel>
            {
                nameCell,
                emailCell,
                controlsCell
            };

            return result;
        }
        #endregion Private Methods
		
        /// <summary>
        /// The package id and item id in the URL come from the current panel security and request,
        /// and the account id is added as AccountID.
        /// </summary>
        public string GetContactEditUrl(string accountId, string pid, int mid)
		{
            return this.EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "contact_settings", pid, mid, "AccountID=" + accountId, "ItemID=" + PanelRequest.ItemID.ToString());
		}
    }
}
