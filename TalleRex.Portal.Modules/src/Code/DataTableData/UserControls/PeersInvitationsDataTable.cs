/*
 * Builds the paged grid of peer invitations. GetPeersInvitationsPage fetches one page through
 * PeersInvitationsHelper, reads the total separately, maps each invitation to a row and decides
 * whether the customer column is shown. Map turns an invitation into eight cells. The last two
 * cells are row commands keyed by the invitation's UserId, which the grid sends back as
 * RegenerateAndSend or DeleteItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.Portal.Code.DataTableData.Helpers;

using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Models.Filters.UserControls;

namespace TalleRex.Portal.Code.DataTableData.UserControls
{
    public class PeersInvitationsDataTable : ExchangeDataTable
    {
        private readonly PeersInvitationsHelper _helper;

        public PeersInvitationsDataTable()
        {
            _helper = new PeersInvitationsHelper();
            // Fills the inherited _cntx with the cached context of the package currently selected
            // in the panel.
            _cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
        }

        public PageDataTableModel GetPeersInvitationsPage(PeerInvitationFilter filter)
        {
            // paging params
            filter.PageSize = UserPageSize(filter.PageSize);
            // The page size returned by UserPageSize becomes the row limit and StartRowIndex the
            // offset for the page fetch.
            int maximumRows = filter.PageSize.Value;
            int startRow = filter.StartRowIndex;

            // get items
            global::TalleRex.EnterpriseServer.Base.Users.PeerInvitation[] items = _helper.GetPeersInvitationsPaged(filter.ItemID, filter.PeerInvitationFilterColumn,
                filter.Query,
                filter.PeerInvitationSortColumnWay, maximumRows, startRow);

            // The count call takes no arguments and is made after the page fetch; the filter's
            // column and query are not passed to it.
            int totalItems = _helper.GetPeersInvitationsPagedCount();

            var rows = items.Select(x => Map(x, filter)).ToList();

            // The model is kept in a variable so a column rule can be added before returning. The
            // customer column is visible to administrators and to resellers that are not peers,
            // and hidden for every other role.
            var result = new PageDataTableModel(new PageDataTabelPagingModel()
            {
                TotalItems = totalItems,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            }, rows);

            // set columns visible
            result.ColumnConfigurations.Add(new PageDataTableColumnConfiguration()
            {
                ColumnName = nameof(global::TalleRex.WebPortal.Models.KoModels.PeerInvitation.CustomerName),
                Visible = PanelSecurity.SelectedUser.Role == UserRole.Administrator || (PanelSecurity.SelectedUser.Role == UserRole.Reseller && !PanelSecurity.SelectedUser.IsPeer)
            });

            return result;
        }

        private PageDataTableRowModel Map(global::TalleRex.EnterpriseServer.Base.Users.PeerInvitation peerInvitation, PeerInvitationFilter filter)
        {
            var result = new PageDataTableRowModel();

            // common line items
            PageDataTableCellModel customerModel = new DataTableHelper().AddText(string.IsNullOrEmpty(peerInvitation.CustomerName) ? "" : peerInvitation.CustomerName).Build();
            // Null or empty text fields become empty strings, so no cell is given a null.
            PageDataTableCellModel accountNameModel = new DataTableHelper().AddText(string.IsNullOrEmpty(peerInvitation.UserName) ? "" : peerInvitation.UserName).Build();
            PageDataTableCellModel contactModel = new DataTableHelper().AddText(string.IsNullOrEmpty(peerInvitation.Email) ? "" : peerInvitation.Email).Build();
            PageDataTableCellModel phoneModel = new DataTableHelper().AddText(string.IsNullOrEmpty(peerInvitation.PrimaryPhone) ? "" : peerInvitation.PrimaryPhone).Build();
            // Dates are shown in the current culture's short date format.
            PageDataTableCellModel createModel = new DataTableHelper().AddText(peerInvitation.CreatedCode.ToShortDateString()).Build();
            // Expiry shows red when the expiry date is before today's UTC date and green
            // otherwise, so a code expiring today is still green.
            PageDataTableCellModel expireModel = new DataTableHelper()
                .AddText(peerInvitation.ExpiredCode.ToShortDateString(), x => { x.WithCssClass(peerInvitation.ExpiredCode < DateTime.UtcNow.Date ? "red" : "green"); })
                .Build();

            // Deleting asks for confirmation because it removes both the peer user and the
            // invitation; the command value is the user id.
            PageDataTableCellModel deleteModel = new DataTableHelper().AddRowCommand("DeleteItem", peerInvitation.UserId.ToString(), x =>
            {
                x.WithConfirmation("Confirming Deletion will result in the deletion of user peer and peer invitation.")
                    .WithImage(OrganizationUsersHelper.GetThemedImage("delete_16.png")).WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip",
                        "peersinvitations", filter.Ctl));
            }).Build();
            PageDataTableCellModel editModel = new DataTableHelper().AddRowCommand("RegenerateAndSend", peerInvitation.UserId.ToString(), x =>
            {
                x.WithImage(OrganizationUsersHelper.GetThemedImage("mail_16.png")).WithTooltip(
                    OrganizationUsersHelper.GetLocalizedString("cmdRegenerateAndSend.ToolTip", "peersinvitations", filter.Ctl));
            }).Build();

            // Cell order must match the grid's columns: the regenerate command is built after
            // delete but placed before it.
            result.Cells = new List<PageDataTableCellModel>
            {
                customerModel, accountNameModel, contactModel, phoneModel, createModel, expireModel, editModel, deleteModel
            };

            return result;
        }
    }
}
