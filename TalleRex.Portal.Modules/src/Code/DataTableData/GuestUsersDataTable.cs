/*
 * Builds one page of guest users for a data table. The filter's page size is normalized first. The
 * enterprise server then returns the requested slice along with the total count, and each guest
 * becomes a row of five cells. The paging model pairs that total with the filter's page number and
 * size.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.Portal.Code.DataTableData
{
    public class GuestUsersDataTable : PageControlDataTable
    {
        public PageDataTableModel GetGuestUsersPage(GuestUsersFilter filter)
        {
            // The normalized size is written back into the filter, so the query and the returned
            // paging model use the same value. The next line relies on it now having a value.
            filter.PageSize = UserPageSize(filter.PageSize);

            var pageSize = filter.PageSize.Value;
            var startRowIndex = filter.StartRowIndex;

            // Only pageSize rows starting at startRowIndex are fetched. RecordsCount is the total
            // across all pages and feeds the pager.
            GuestUsersPaged gp = ES.Services.MicrosoftOnline.GetGuestUsersPaged(filter.ItemID, filter.FilterColumn, filter.Query, filter.SortColumnWay, startRowIndex, pageSize);

            var pageCollection = gp.GuestUsersPage.Select(x => Map(x)).ToList();

            return new PageDataTableModel(new PageDataTabelPagingModel
            {
                TotalItems = gp.RecordsCount,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            }, pageCollection);
        }

        /// <summary>
        /// Produces the cells in this order: edit link, display name, sign-in name, e-mail, delete
        /// link.
        /// </summary>
        private PageDataTableRowModel Map(GuestUser guestUser)
        {
            var result = new PageDataTableRowModel();
            
            var link = new DataTableHelper().AddJsLink(x => 
                x.WithJsFunc("EditGuestUser", guestUser.ObjectId.ToString())
                .WithImage(OrganizationUsersHelper.GetThemedImage("pencil_16.png"))
                .WithTooltip("Edit User properties")
            ).Build();

            var txtCell = new DataTableHelper().AddText(guestUser.DisplayName).Build();
            var captionCell = new DataTableHelper().AddText(guestUser.SignInName).Build();
            var emailCell = new DataTableHelper().AddText(guestUser.EmailAddress).Build();

            // The delete handler receives one string holding the object id and the user principal
            // name joined by a pipe, as "id|upn".
            var removeLink = new DataTableHelper().AddJsLink(x =>
                x.WithJsFunc("DeleteGuestUser", $"{guestUser.ObjectId}|{guestUser.UserPrincipalName}")
                .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                .WithTooltip("Delete GuestUser")
            ).Build();

            result.Cells = new List<PageDataTableCellModel>()
            {
                link, txtCell, captionCell, emailCell, removeLink
            };

            return result;
        }
    }
}
