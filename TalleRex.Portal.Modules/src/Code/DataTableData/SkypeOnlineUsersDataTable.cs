/*
 * Builds the paged Skype Online users table. The helper is given the filter's search, sort and
 * page values and reports the overall row count through an out parameter. Each user becomes a row
 * with a selection checkbox, an icon plus a link to the Skype user edit page, a UPN link to the
 * general user edit page, the SIP address and the plan name. The location methods give a tooltip
 * and an icon for a location id, and a service lookup runs only for positive ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.Portal.Code.DataTableData
{
    public class SkypeOnlineUsersDataTable : PageControlDataTable
    {
        /// <summary>
        /// Created once in the constructor and used only for the paged user query.
        /// </summary>
        private readonly SkypeOnlineHelper _helper;

        public SkypeOnlineUsersDataTable()
        {
            _helper = new SkypeOnlineHelper();
        }


        public PageDataTableModel GetSkypeOnlineUsersPaged(LyncUsersFilter filter)
        {
            // Sets PageSize through UserPageSize before .Value is passed to the helper and into
            // the paging model.
            filter.PageSize = UserPageSize(filter.PageSize);
            var userId = PanelSecurity.SelectedUserId;
            int totalRowCunt;
            // totalRowCunt receives the count of all matching users, which drives paging; the
            // returned sequence holds only the current page.
            var loadedData = _helper.GetSkypeOnlineUsersPaged(filter.ItemID, filter.FilterColumn, filter.Query, filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay, out totalRowCunt);
            var data = loadedData.Select(x => Map(x, filter)).ToList();
            return new PageDataTableModel(new PageDataTabelPagingModel { TotalItems = totalRowCunt, Page = filter.Page, PageSize = filter.PageSize.Value }, data);
        }

        private PageDataTableRowModel Map(LyncUser user, LyncUsersFilter filter)
        {
            var row = new PageDataTableRowModel();

            row.Cells = new List<PageDataTableCellModel>();
            // Every checkbox shares the name SelectedUsersIds and carries the account id as its
            // value, so a form post lists the ids of all checked users under that one name.
            var selectedUserCell = new DataTableHelper().AddInput("SelectedUsersIds", user.AccountID.ToString(),
                    x =>
                    {
                        x.WithInputType("checkbox");
                    })
                .Build();
            row.Cells.Add(selectedUserCell);

            // The icon and the link go in the same cell, with the image first.
            var nameCell = new DataTableHelper().AddImage(GetAccountImage())
                .AddLink(VirtualPathUtility.ToAbsolute(GetUserEditUrl(user.AccountID.ToString(), filter.Pid, filter.Mid)), x =>
                {
                    x.WithText(user.DisplayName);
                })
                .Build();
            row.Cells.Add(nameCell);

            // The UPN links to the organization edit_user page rather than the Skype edit page, so
            // the two link cells lead to different pages.
            var upnCell = new DataTableHelper()
                    .AddLink(VirtualPathUtility.ToAbsolute(GetOrganizationUserEditUrl(user.AccountID.ToString(), filter.Pid, filter.Mid)),
                        x =>
                        {
                            x.WithText(user.UserPrincipalName);
                        })
                    .Build();
            row.Cells.Add(upnCell);

            var sipCell = new DataTableHelper()
                .AddText(user.SipAddress)
                .Build();
            row.Cells.Add(sipCell);

            var planCell = new DataTableHelper()
                .AddText(user.LyncUserPlanName ?? "")
                .Build();
            row.Cells.Add(planCell);

            return row;
        }

        public string GetAccountImage()
        {
            return PortalUtils.GetThemedImage("Exchange/admin_16.png");
        }

        public string GetUserEditUrl(String accountId, string pid, int mid)
        {
            return EditUrl("SpaceID",
                PanelSecurity.PackageId.ToString(),
                "edit_skype_online_user",
                pid,
                mid,
                new[] { "AccountID=" + accountId, "ItemID=" + PanelRequest.ItemID.ToString() });
        }

        /// <summary>
        /// Same parameters as the Skype user URL, plus Context=User, aimed at the edit_user page.
        /// </summary>
        public string GetOrganizationUserEditUrl(String accountId, string pid, int mid)
        {
            return EditUrl("SpaceID",
                PanelSecurity.PackageId.ToString(),
                "edit_user",
                pid,
                mid,
                new[] { "AccountID=" + accountId, "ItemID=" + PanelRequest.ItemID.ToString(), "Context=User" });
        }


        /// <summary>
        /// Ids of zero or less return an empty string without a lookup. A positive id whose lookup
        /// returns null yields null, not an empty string.
        /// </summary>
        public string GetLocationTooltip(int locationId)
        {
            var locationTooltip = "";
            if (locationId > 0)
            {
                var location = ES.Services.Organizations.GetOrganizationLocationFast(locationId);
                locationTooltip = location?.LocationName;
            }
            return locationTooltip;
        }


        /// <summary>
        /// For example, 0 gives the blank16.gif spacer and 7 gives location16.png, both under the
        /// themed Exchange folder.
        /// </summary>
        public string GetLocationImage(int locationId)
        {
            var icon = "blank16.gif";
            if (locationId > 0)
            {
                icon = "location16.png";
            }
            return PortalUtils.GetThemedImage("Exchange/" + icon);
        }
    }
}
