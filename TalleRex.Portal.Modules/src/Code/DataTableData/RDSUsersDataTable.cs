/*
 * Builds one page of a table that lists the users of a remote desktop collection and marks those
 * who are also local administrators. GetRDSUsersPaged fetches the page of users and the total
 * count through RDSHelper. It also loads the collection's local admins in one unbounded call. Each
 * user goes to Map with a flag that tells whether their account id appears among those admins. Map
 * lays out five cells: a selection checkbox, the display name, the user principal name, a
 * setup-instructions command and a remove command. It adds an admin icon beside the display name
 * when the flag is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.Models;
using TalleRex.Providers.Common;
using TalleRex.Providers.Exchange;
using TalleRex.Providers.HostedSolution;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.Portal.Code.DataTableData
{
    public class RDSUsersDataTable : PageControlDataTable
    {
        private readonly RDSHelper _helper;

        public RDSUsersDataTable()
        {
            _helper = new RDSHelper();
        }

        public PageDataTableModel GetRDSUsersPaged(RDSUsersFilter filter)
        {
            filter.PageSize = UserPageSize(filter.PageSize);
            OrganizationUser[] ds = _helper.GetRDSCollectonUsersPaged(filter.ItemID, filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay, "%" + filter.Query + "%");

            // Requesting rows from 0 up to int.MaxValue returns the whole admin list in a single
            // call. The collection id comes from PanelRequest.CollectionID, not from the filter.
            OrganizationUser[] admins = ES.Services.RDS.GetRdsLocalAdminsPaged(PanelRequest.CollectionID, "Name", "", null, 0, int.MaxValue).PageUsers;

            var expTotalCount = _helper.GetRDSCollectonUsersPagedCount(filter.ItemID, filter.Query);

            // For each row, the admin array is scanned from the start, comparing AccountId values,
            // to set the admin flag passed to Map.
            var result = ds.Select(x => Map(x, filter, admins.Any(a => a.AccountId == x.AccountId))).ToList();

            return new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = expTotalCount,
                    Page = filter.Page,
                    PageSize = filter.PageSize.Value
                }, result);
        }

        private PageDataTableRowModel Map(OrganizationUser model, RDSUsersFilter filter, bool isAdmin)
        {
            var row = new PageDataTableRowModel() { Cells = new List<PageDataTableCellModel>() };

            // The checkbox is ticked only when the filter's selected ids contain this account id
            // as a string; a null selection list leaves every box unticked.
            var select = new DataTableHelper().AddInput("SelectedUsersIds", model.AccountId.ToString(), x =>
                {
                    x.WithInputType("checkbox")
                     .IsChecked(filter.SelectedUsersIds != null && filter.SelectedUsersIds.Contains(model.AccountId.ToString()));
                }).Build();
            row.Cells.Add(select);

            var DisplayName = new DataTableHelper();
            DisplayName.AddText(model.DisplayName);

            // The icon is added after the name text in the same cell, so admins and non-admins
            // have the same number of columns.
            if (isAdmin)
            {
                DisplayName.AddImage(RDSHelper.GetThemedImage("Exchange/admin_16.png"));
            }

            row.Cells.Add(DisplayName.Build());

            var PrimaryEmailAddress = new DataTableHelper().AddText(model.UserPrincipalName).Build();
            row.Cells.Add(PrimaryEmailAddress);

            var SetupInstructions = new DataTableHelper()
                .AddRowCommand("SetupInstructions", model.AccountId.ToString(), x => { x.WithText("Setup Instructions"); }).Build();
            row.Cells.Add(SetupInstructions);

            var deleteUser = new DataTableHelper()
                .AddRowCommand("DeleteItem", model.AccountId.ToString(), x =>
                    {
                        x.WithConfirmation("Are you sure you want to remove selected rds user?")
                         .WithText("<a>Remove</a>");
                    }).Build();
            row.Cells.Add(deleteUser);

            return row;
        }
    }
}
