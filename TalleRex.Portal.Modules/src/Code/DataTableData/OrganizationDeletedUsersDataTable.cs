/*
 * Produces a server-side paged table of deleted users for the current organization item. The
 * constructor creates the helper and reads the package context once.
 * GetOrganizationDeletedUsersPaged first normalizes the page size, then fetches one page of users
 * and the total count with the same filter column and query, and maps the page into rows. The
 * deleted-by column appears only when the package context has a "Service Levels" group, so the
 * cell count per row depends on the package. The page size must be set before the fetch, because
 * the fetch reads PageSize.Value.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.Portal.Code.DataTableData.Helpers;

namespace TalleRex.Portal.Code.DataTableData
{
    public class OrganizationDeletedUsersDataTable : PageControlDataTable
    {
        /// <summary>
        /// The same helper serves both the page fetch and the count query.
        /// </summary>
        public readonly OrganizationsHelper _helper;
        private PackageContext cntx;

        public OrganizationDeletedUsersDataTable()
        {
            _helper = new OrganizationsHelper();
            // The package context is cached at construction; Map later reads its Groups to decide
            // on the deleted-by column.
            cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
        }

        public global::TalleRex.WebPortal.Models.PageDataTableModel GetOrganizationDeletedUsersPaged(OrganizationDeletedUsersFilter filter)
        {
            // UserPageSize from the base class sets the page size here, before the fetch below
            // reads filter.PageSize.Value.
            filter.PageSize = UserPageSize(filter.PageSize);

            // get the actual data
            var deletedUsers = _helper.GetOrganizationDeletedUsersPaged(PanelRequest.ItemID, filter.FilterColumn, filter.Query, filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay);
            // The count uses the same filter column and query but no paging, so it gives the total
            // across all pages.
            var Count = _helper.GetOrganizationDeletedUsersPagedCount(PanelRequest.ItemID, filter.FilterColumn, filter.Query);
            var rows = Map(deletedUsers, filter);

            return new global::TalleRex.WebPortal.Models.PageDataTableModel(new PageDataTabelPagingModel
            {
                TotalItems = Count,
                Page = filter.Page,
                PageSize = filter.PageSize ?? 20
            },
            rows);
        }

        private IEnumerable<PageDataTableRowModel> Map(global::TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUser[] table, OrganizationDeletedUsersFilter filter)
        {
            var list = new List<PageDataTableRowModel>();

            if (table == null) return list;

            foreach (var tableRow in table)
            {
                var row = new PageDataTableRowModel();

                // The account icon is chosen from the account type and the user's VIP flag, and
                // the link text is the display name.
                var account = new DataTableHelper().AddImage(OrganizationUsersHelper.GetAccountImage(tableRow.OriginAT, tableRow.User.IsVIP))
                    .AddLink(VirtualPathUtility.ToAbsolute(GetUserEditUrl(tableRow.AccountId.ToString(), filter.Pid, filter.Mid)),
                    x => x.WithText(tableRow.User.DisplayName)).Build();

                row.Cells.Add(account);

                var displayName = new DataTableHelper().AddText(tableRow.User.UserPrincipalName, lineBreak: true).Build();
                row.Cells.Add(displayName);

                var upn = new DataTableHelper().AddText(tableRow.User.PrimaryEmailAddress, lineBreak: true).Build();
                row.Cells.Add(upn);

                // This column exists only for packages in the "Service Levels" group; otherwise
                // each row has one cell fewer.
                if (cntx.Groups.ContainsKey("Service Levels"))
                {
                    var deletedBy = new DataTableHelper().AddText(tableRow.DeletedByDisplayName, lineBreak: true).Build();
                    row.Cells.Add(deletedBy);
                }

                var deletedOn = new DataTableHelper().AddText(GetDeletedOnDate(tableRow.DeletedOn), lineBreak: true).Build();

                row.Cells.Add(deletedOn);

                // The command argument is the account id, and the tooltip resource is looked up
                // under the control named in the filter.
                var delete = new DataTableHelper().AddRowCommand("DeleteItem", tableRow.AccountId.ToString(),
                    x => x.WithConfirmation("Remove this item?")
                    .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                    .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", filter.Ctl))).Build();

                row.Cells.Add(delete);

                list.Add(row);
            }

            return list;
        }

        public string GetUserEditUrl(string accountId, string pid, int mid)
        {
            // The link targets "view_deleted_user" in the current package and adds Context=User
            // next to the account and item ids.
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "view_deleted_user", pid, mid, "AccountID=" + accountId, "ItemID=" + PanelRequest.ItemID.ToString(), "Context=User");
        }

        public string GetDeletedOnDate(DateTime time)
        {
            // DateTime.MinValue stands for "no date" and renders as an empty string; any other
            // value is formatted as a short date in the current culture.
            if (time != DateTime.MinValue)
            {
                return time.ToShortDateString();
            }

            return string.Empty;
        }
    }
}
