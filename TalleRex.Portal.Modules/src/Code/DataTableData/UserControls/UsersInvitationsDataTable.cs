/*
 * Builds the paged grid of user invitations waiting for approval. GetUsersInvitationsPage fetches
 * one page through UsersInvitationsHelper, keeps only entries without an attached invitation,
 * reads the total and maps each entry to a row. Map gives each row five cells: account name,
 * email, phone, a RegenerateAndSend row command and a link that calls the RejectInvitation script
 * function. Both commands carry the user's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal.Code;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Models.Filters.UserControls;

namespace TalleRex.Portal.Code.DataTableData.UserControls
{
    public class UsersInvitationsDataTable : ExchangeDataTable
    {
        private readonly UsersInvitationsHelper _helper;

        public UsersInvitationsDataTable()
        {
            _helper = new UsersInvitationsHelper();
            // Fills the inherited _cntx with the cached context of the panel's current package.
            _cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
        }

        public PageDataTableModel GetUsersInvitationsPage(UserInvitationFilter filter)
        {
            // paging params
            filter.PageSize = UserPageSize(filter.PageSize);
            // The page size returned by UserPageSize becomes the row limit and StartRowIndex the
            // offset for the page fetch.
            int maximumRows = filter.PageSize.Value;
            int startRow = filter.StartRowIndex;

            // get items
            global::TalleRex.EnterpriseServer.Base.Users.UserInfoForApproving[] items = _helper.GetUsersInvitationsPaged(filter.ItemID, filter.UserInvitationFilterColumn,
                filter.Query,
                filter.UserInvitationSortColumnWay, maximumRows, startRow).Where(approving => approving.UserInvitation == null).ToArray();

            // Entries whose UserInvitation is set are filtered out of the fetched page after
            // paging, so a page can show fewer rows than the page size; the total comes from this
            // separate count call.
            Int32 totalItems = _helper.GetUsersInvitationsPagedCount();

            var rows = items.Select(x => Map(x, filter)).ToList();

            return new PageDataTableModel(new PageDataTabelPagingModel()
            {
                TotalItems = totalItems,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            }, rows);
        }

        private PageDataTableRowModel Map(global::TalleRex.EnterpriseServer.Base.Users.UserInfoForApproving userInfoForApproving, UserInvitationFilter filter)
        {
            var result = new PageDataTableRowModel();

            // common line items
            PageDataTableCellModel accountNameModel = new DataTableHelper().AddText(string.IsNullOrEmpty(userInfoForApproving.UserName) ? "" : userInfoForApproving.UserName).Build();

            // Null or empty text fields become empty strings, so no cell is given a null.
            PageDataTableCellModel contactModel = new DataTableHelper().AddText(string.IsNullOrEmpty(userInfoForApproving.Email) ? "" : userInfoForApproving.Email).Build();

            PageDataTableCellModel phoneModel = new DataTableHelper().AddText(string.IsNullOrEmpty(userInfoForApproving.PrimaryPhone) ? "" : userInfoForApproving.PrimaryPhone).Build();

            PageDataTableCellModel editModel = new DataTableHelper().AddRowCommand("RegenerateAndSend", userInfoForApproving.UserId.ToString(), x =>
            {
                x.WithImage(DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("mail_16.png")).WithTooltip(
                    DataTableData.Helpers.OrganizationUsersHelper.GetLocalizedString("cmdRegenerateAndSend.ToolTip", "usersinvitations", filter.Ctl));
            }).Build();

            // Rejection runs in the browser: the cell calls RejectInvitation with the user id
            // instead of posting a row command.
            PageDataTableCellModel rowCommandModel = new DataTableHelper().AddJsLink(x =>
            {
                x.WithJsFunc("RejectInvitation", $"{userInfoForApproving.UserId}").WithImage(DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("stop_16.png"));
            }).Build();

            // Cell order must match the grid's columns, with the two command cells last.
            result.Cells = new List<PageDataTableCellModel>
            {
                accountNameModel, contactModel, phoneModel, editModel, rowCommandModel
            };

            return result;
        }
    }
}
