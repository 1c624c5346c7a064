/*
 * Builds one page of a table that lists a collection's local administrators for the portal's
 * data-table control. GetRDSLocalAdminsPaged normalises the page size through the base class. It
 * then asks RDSHelper for the page of users and, in a separate call, for the total count, and
 * turns each OrganizationUser into a row with Map. Map adds five cells in a fixed order: a
 * selection checkbox, the display name, the user principal name, a setup-instructions command and
 * a remove command that asks for confirmation.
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
    public class RDSLocalAdminsDataTable : PageControlDataTable
    {
        private readonly RDSHelper _helper;

        public RDSLocalAdminsDataTable()
        {
            _helper = new RDSHelper();
        }
        public PageDataTableModel GetRDSLocalAdminsPaged(RDSUsersFilter filter)
        {
            // The normalised size is written back into the filter, so the fetch and the returned
            // paging model both read the same value through PageSize.Value.
            filter.PageSize = UserPageSize(filter.PageSize);
            // The page query gets the search text wrapped in percent signs, so an empty or null
            // query becomes "%%". The count call below receives the bare query instead.
            var ds = _helper.GetRDSLocalAdminsPaged(filter.ItemID, filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay, "%" + filter.Query + "%");
            var expTotalCount = _helper.GetRDSLocalAdminsPagedCount(filter.ItemID, filter.Query);

            var result = ds.Select(x => Map(x, filter)).ToList();

            return new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = expTotalCount,
                    Page = filter.Page,
                    PageSize = filter.PageSize.Value
                }, result);
        }

        private PageDataTableRowModel Map(OrganizationUser model, RDSUsersFilter filter)
        {
            var row = new PageDataTableRowModel() { Cells = new List<PageDataTableCellModel>() };

            var select = new DataTableHelper().AddInput("SelectedUsersIds", model.AccountId.ToString(), x =>
                {
                    // The box starts ticked when the user's account id, as a string, is in the
                    // filter's selected ids, which keeps selections across pages; a null list
                    // means no box is ticked.
                    x.WithInputType("checkbox")
                     .IsChecked(filter.SelectedUsersIds != null && filter.SelectedUsersIds.Contains(model.AccountId.ToString()));
                }).Build();
            row.Cells.Add(select);

            var DisplayName = new DataTableHelper().AddText(model.DisplayName).Build();
            row.Cells.Add(DisplayName);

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
