/*
 * Builds one page of the change log for one password. Entries for filter.PasswordId come from
 * DocumentationHelper, and each becomes a row of user name, created date and comment cells built
 * with DataTableHelper.
 */
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Passwords;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Portal.Code.DataTableData.Documentation.Passwords
{
    public class PasswordsLogDataTable : PageControlDataTable
    {
        private readonly DocumentationHelper _helper;

        public PasswordsLogDataTable()
        {
            _helper = new DocumentationHelper();
        }

        public PageDataTableModel GetPasswordsLogPage(PasswordsLogFilter filter)
        {
            // The page size is swapped for UserPageSize's result, whose .Value is used for the
            // fetch and the paging model.
            filter.PageSize = UserPageSize(filter.PageSize);

            var pageSize = filter.PageSize.Value;
            var startRowIndex = filter.StartRowIndex;

            var passwords = _helper.GetPasswordsLogPaged(filter.PasswordId, filter.FilterColumn, filter.Query,
                filter.SortColumnWay, pageSize, startRowIndex
            );
            // Read after the page fetch; it feeds TotalItems.
            var rowsCount = _helper.GetPasswordsLogPagedCount();

            var passwordLogDataTableRows = passwords.Select(x => Map(x, filter))
                .ToList();

            return new PageDataTableModel(new PageDataTabelPagingModel
            {
                TotalItems = rowsCount,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            }, passwordLogDataTableRows);
        }

        /// <summary>
        /// Each cell is built by its own DataTableHelper and added to Cells. The closing assignment
        /// then sets Cells to exactly these three cells, in this order.
        /// </summary>
        private PageDataTableRowModel Map(EnterpriseServer.Base.Documentation.Passwords.PasswordsLog PasswordLog , PasswordsLogFilter filter)
        {
            var dataTableRowModel = new PageDataTableRowModel();

            var userName = new DataTableHelper()
                .AddText(PasswordLog.UserName)
                .Build();

            dataTableRowModel.Cells.Add(userName);

            var createdDate = new DataTableHelper()
                .AddText(PasswordLog.CreatedDate.ToLocalTime().ToString())
                .Build();

            dataTableRowModel.Cells.Add(createdDate);

            var comment = new DataTableHelper()
                .AddText(PasswordLog.Comment, x => x.WithCssClass("comment"))
                .Build();

            dataTableRowModel.Cells.Add(comment);

            dataTableRowModel.Cells = new List<PageDataTableCellModel>
            {
                userName,
                createdDate,
                comment
            };

            return dataTableRowModel;
        }
    }
}
