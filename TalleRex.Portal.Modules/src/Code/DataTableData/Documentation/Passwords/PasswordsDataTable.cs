/*
 * Builds one page of the passwords documentation table. The page size is normalized and the
 * queried user is chosen. The page and total count are fetched through DocumentationHelper, and
 * each password is mapped to a row whose cells come from DataTableRowPassword.
 */
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.Models.Documentation.Passwords;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Passwords;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Portal.Code.DataTableData.Documentation.Passwords
{
    public class PasswordsDataTable : PageControlDataTable
    {
        private readonly DocumentationHelper _helper;

        public PasswordsDataTable()
        {
            _helper = new DocumentationHelper();
        }

        public PageDataTableModel GetPasswordsPage(PasswordsFilter filter)
        {
            // UserPageSize's result replaces the filter's page size, and its .Value drives both
            // the fetch and the paging model.
            filter.PageSize = UserPageSize(filter.PageSize);

            var pageSize = filter.PageSize.Value;
            var startRowIndex = filter.StartRowIndex;
            // UserID 0 stands for the logged-in user.
            var userId = filter.UserID == 0 ? PanelSecurity.LoggedUserId : filter.UserID;

            // When a tag filter is set and its TagTypeId isn't 1, the query runs for user 0
            // instead: TagType 2 with TagTypeId 3 gives 0, while TagType -1 keeps the chosen id.
            if (filter.TagType != -1 && filter.TagTypeId != 1)
                userId = 0;

            var passwords = _helper.GetPasswordsPaged(userId, filter.FilterColumn, filter.Query, filter.SortColumnWay,
                pageSize, startRowIndex, filter.GetUsersPeersFilter(), filter.GetLocationsFilter(), filter.GetDevicesFilter(),
                filter.TagType, filter.TagTypeId, filter.ShowDeleted
            );
            // Taken after the page fetch, as the pager's TotalItems.
            var rowsCount = _helper.GetPasswordsPagedCount();

            // True only when the selected user's role is neither Administrator nor Reseller; one
            // value is shared by all rows.
            var isNotAdminAndReseller = PanelSecurity.SelectedUser.Role != UserRole.Administrator &&
                PanelSecurity.SelectedUser.Role != UserRole.Reseller;

            // Fetched once per page and passed to every row.
            var availableHours = DocumentationHelper.GetAvailableHours();

            var passwordDataTableRows = passwords.Select(x => Map(x, filter, isNotAdminAndReseller, availableHours))
                .ToList();

            return new PageDataTableModel(new PageDataTabelPagingModel
            {
                TotalItems = rowsCount,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            }, passwordDataTableRows);
        }

        /// <summary>
        /// The row object builds each cell. The list sets their order to checkbox, text, tags,
        /// created, updated, private, disabled and actions: eight cells, with no subject or expiry
        /// columns.
        /// </summary>
        private PageDataTableRowModel Map(Password Password, PasswordsFilter filter, bool isNotAdminOrResseler, int availableHours)
        {
            var dataTableRowModel = new PageDataTableRowModel();

            var row = new DataTableRowPassword(filter, Password, isNotAdminOrResseler, filter.SpaceID, filter.OrgReturnUrl,
                filter.CancelUrl, availableHours, filter.SelectedIds);

            var checkBox = row.GetCheckBox();
            var textCell = row.GetTextCell(filter);
            var tags = row.GetTags();
            var createdDate = row.GetCreatedDate();
            var updatedDate = row.GetUpdatedDate();
            var isPrivate = row.GetIsPrivate();
            var isDisabled = row.GetIsDisabled();
            var actions = row.GetActions(filter);

            dataTableRowModel.Cells = new List<PageDataTableCellModel>
            {
                checkBox,
                textCell,
                tags,
                createdDate,
                updatedDate,
                isPrivate,
                isDisabled,
                actions
            };

            return dataTableRowModel;
        }
    }
}
