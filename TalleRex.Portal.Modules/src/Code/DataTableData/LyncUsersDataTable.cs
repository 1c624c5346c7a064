/*
 * Builds one page of the Lync users of an organization. The LyncHelper is called twice with the
 * same filter criteria: once for the rows of the page and once for the total match count. Each
 * user becomes a six-cell row: a selection checkbox, an icon with a link to the Lync user editor,
 * a link to the general organization user editor, the SIP address, the plan name, and a final cell
 * combining a location indicator with a delete command. A user with a positive location id
 * triggers a per-row service lookup for the location tooltip.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;


namespace TalleRex.Portal.Code.DataTableData
{
    public class LyncUsersDataTable : PageControlDataTable
    {
        private readonly LyncHelper _helper;

        public LyncUsersDataTable()
        {
            _helper = new LyncHelper();
        }

        public PageDataTableModel GetLyncUsersPaged(LyncUsersFilter filter)
        {
            // The page size is normalised and written back so the query and the paging model use
            // the same value.
            filter.PageSize = UserPageSize(filter.PageSize);
            var uid = PanelSecurity.SelectedUserId;

            var org = _helper.GetLyncUsersPaged(
                filter.ItemID,
                filter.FilterColumn,
                filter.Query,
                filter.PageSize.Value,
                filter.StartRowIndex,
                filter.SortColumnWay);

            // Same criteria without paging or sort, so TotalItems counts all matching users rather
            // than the rows on this page.
            var count = _helper.GetLyncUsersPagedCount(
                filter.ItemID,
                filter.FilterColumn,
                filter.Query);

            var items = org.Select(x =>
                    {
                        return Map(x, filter);
                    }).ToList();
            return new PageDataTableModel(new PageDataTabelPagingModel
                {
                    TotalItems = count,
                    Page = filter.Page,
                    PageSize = filter.PageSize.Value
                }, items);
        }

        private PageDataTableRowModel Map(Providers.HostedSolution.LyncUser user, LyncUsersFilter filter)
        {
            var row = new PageDataTableRowModel()
            {
                Cells = new List<PageDataTableCellModel>()
            };

            // The checkbox value is the user's AccountID, so selected rows are identified by
            // account id under the key SelectedUsersIds.
            var cb = new DataTableHelper()
                .AddInput("SelectedUsersIds", user.AccountID.ToString(),
                    x => { x.WithInputType("checkbox"); }).Build();
            row.Cells.Add(cb);

            // One cell carries both the account icon and the link to the Lync-specific editor,
            // labelled with the display name.
            var icon = new DataTableHelper()
                .AddImage(GetAccountImage()).AddLink(VirtualPathUtility.ToAbsolute(GetUserEditUrl(
                    user.AccountID.ToString(),
                    filter.Pid,
                    filter.Mid)), x => { x.WithText(user.DisplayName); }).Build();

            row.Cells.Add(icon);

            // This link goes to the general user editor with Context=User and is labelled with the
            // user principal name.
            var cell1 = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(GetOrganizationUserEditUrl(
                    user.AccountID.ToString(),
                    filter.Pid,
                    filter.Mid)), x => { x.WithText(user.UserPrincipalName); }).Build();
            row.Cells.Add(cell1);

            var cell2 = new DataTableHelper()
                .AddText(user.SipAddress).Build();
            row.Cells.Add(cell2);

            var cell3 = new DataTableHelper()
                .AddText(user.LyncUserPlanName).Build();
            row.Cells.Add(cell3);

            // The location image and the delete command share the last cell.
            var cell4 =
                new DataTableHelper()
                    .AddImage(GetLocationImage(user.OrganizationLocationId),
                        x =>
                        {
                            // For a positive location id, building this tooltip calls the
                            // organization service once per row.
                            x.WithTooltip(GetLocationTooltip(user.OrganizationLocationId));
                        })
                    .AddRowCommand("DeleteItem", user.AccountID.ToString(),
                        x =>
                        {
                            x
                                .WithImage(
                                    OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif")
                                )
                                .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip",
                                    "exchangeserver", filter.Ctl));
                        }).Build();

            row.Cells.Add(cell4);

            return row;
        }

        public string GetAccountImage()
        {
            return PortalUtils.GetThemedImage("Exchange/admin_16.png");
        }

        public string GetUserEditUrl(string accountId, string pid, int mid)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "edit_lync_user"
                        , pid, mid, "AccountID=" + accountId, "ItemID=" + PanelRequest.ItemID);
        }

        public string GetOrganizationUserEditUrl(string accountId, string pid, int mid)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "edit_user"
                        , pid, mid, "AccountID=" + accountId, "ItemID=" + PanelRequest.ItemID, "Context=User");
        }

        /// <summary>
        /// Ids of zero or below return an empty string without a service call. If the lookup for a
        /// positive id returns null, the null-conditional yields a null tooltip.
        /// </summary>
        public string GetLocationTooltip(int locationId)
        {
            var typName = "";
            if (locationId > 0)
            {
                var selectedExchangeLocationLocal = ES.Services.Organizations.GetOrganizationLocationFast(locationId);
                typName = selectedExchangeLocationLocal?.LocationName;
            }

            return typName;
        }

        /// <summary>
        /// Id 0 gives blank16.gif and id 7 gives location16.png; only the sign of the id matters.
        /// </summary>
        public string GetLocationImage(int locationId)
        {
            var imageName = "blank16.gif";
            if (locationId > 0)
            {
                imageName = "location16.png";
            }

            return PortalUtils.GetThemedImage("Exchange/" + imageName);
        }
    }
}
