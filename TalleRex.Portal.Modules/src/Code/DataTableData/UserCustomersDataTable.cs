/*
 * Builds one page of the users grid for the user selected in PanelSecurity. The query becomes a
 * %-wrapped pattern and is passed, along with the status and role filters, to both the paged fetch
 * and the count so the totals match. The normalized page size persisted by the base class is
 * reported in the paging model. Each DataRow is mapped to seven cells: login-state icon with
 * home-page link, full name, email, company, role name, package count and account status with an
 * optional comments popover.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;

namespace TalleRex.Portal.Code.DataTableData
{
    public class UserCustomersDataTable : PageControlDataTable
    {
        #region Ctor
        private readonly UsersHelper _userHelper;

        public UserCustomersDataTable()
        {
            _userHelper = new UsersHelper();
        }

        #endregion


        #region Methods

        public PageDataTableModel GetUsersPage(UserCustomersFilter filter)
        {
            filter.PageSize = UserPageSize(filter.PageSize);

            // GetUsersPaged receives one less than the normalized size, while the paging model
            // reports the full size. For example, a page size of 25 passes 24.
            var pageSize = filter.PageSize.Value - 1;
            var userId = PanelSecurity.SelectedUserId;
            // Wraps the query in % wildcards, so "smith" becomes "%smith%". A null query formats
            // as empty, giving "%%".
            var filterValue = string.Format("%{0}%", filter.Query);


            // Both calls receive string.Empty as the second filter argument and the same pattern,
            // status and role, so the count describes the same set as the page.
            var table = _userHelper.GetUsersPaged(pageSize, filter.StartRowIndex, filter.SortColumnWay, userId, string.Empty, filterValue, filter.StatusId, filter.RoleId);
            int totalWishDomains = _userHelper.GetUsersPagedCount(userId, string.Empty, filterValue, filter.StatusId, filter.RoleId);
            var rows = Map(table);


            return new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = totalWishDomains,
                    Page = filter.Page,
                    PageSize = filter.PageSize.Value
                },
                rows);
        }


        /// <summary>
        /// Turns the home-page URL from PortalUtils into an absolute path via
        /// VirtualPathUtility.ToAbsolute, so the link resolves from any page.
        /// </summary>
        private string GetUserHomePageUrl(int userId)
        {
            return VirtualPathUtility.ToAbsolute(PortalUtils.GetUserHomePageUrl(userId));
        }

        /// <summary>
        /// Maps login status 1 to the disabled icon and 2 to the locked icon; any other value,
        /// including 0, shows the enabled icon. All icons come from the themed Exchange folder.
        /// </summary>
        private string GetStateImage(int status)
        {
            string imgName;

            switch (status)
            {
                case 1:
                    imgName = "disabled.png";
                    break;
                case 2:
                    imgName = "locked.png";
                    break;
                default:
                    imgName = "enabled.png";
                    break;
            }

            return PortalUtils.GetThemedImage("Exchange/" + imgName);
        }

        /// <summary>
        /// Produces one row per DataRow, in the table's order.
        /// </summary>
        IEnumerable<PageDataTableRowModel> Map(DataTable table)
        {
            var rows = new List<PageDataTableRowModel>();

            foreach (DataRow dr in table.Rows)
            {

                PageDataTableRowModel row = new PageDataTableRowModel();

                // LoginStatusId chooses the icon in the first cell, while the separate StatusID
                // column supplies the account status text.
                var status = dr.FieldInt("LoginStatusId");
                var username = (dr.FieldString("Username"));
                var fullName = (dr.FieldString("FirstName") + " " + dr.FieldString("LastName"));
                var userId = dr.FieldInt("UserID");
                var eMail = (dr.FieldString("Email"));
                var company = (dr.FieldString("CompanyName"));
                var roleId = dr.FieldInt("RoleID");
                var packagesNumber = (dr.FieldString("PackagesNumber"));
                var statusId = dr.FieldInt("StatusID");
                var comments = (dr.FieldString("Comments"));


                // The icon's alt text and the link text are both the username.
                var statusCell = new DataTableHelper()
                             .AddImage(GetStateImage(status), x => x.WithAlt(username).WithCssClass("small-image"))
                             .AddLink(GetUserHomePageUrl(userId), x => x.WithText(username)).Build();
                var fullNameCell =
         new DataTableHelper().AddText(fullName).Build();
                var eMailCell =
        new DataTableHelper().AddText(eMail).Build();
                var companyCell =
                    new DataTableHelper().AddText(company).Build();
                var roleCell =
                    new DataTableHelper().AddText(PanelFormatter.GetUserRoleName(roleId)).Build();
                var packagesNumbeCell =
                  new DataTableHelper().AddText(packagesNumber).Build();

                var accountStatusCell = new DataTableHelper().AddText(PanelFormatter.GetAccountStatusName(statusId));

                // Comments are HTML-encoded before line breaks become <br/>, so only those tags
                // act as markup. Replacing Environment.NewLine before a bare "\n" turns a "\r\n"
                // pair into one break where NewLine is "\r\n".
                if (!string.IsNullOrEmpty(comments))
                {
                    accountStatusCell.AddPopover(HttpUtility.HtmlEncode(comments).Replace(Environment.NewLine, "<br/>")
                                                         .Replace("\n", "<br/>"),
                                                 x => x.WithImage(PortalUtils.GetThemedImage("notes_16.png"),
                                                                  i =>
                                                                  i.WithAlt("notes").WithCssClass("small-image")).WithCssClass("pull-right"));
                }
                // Build runs after the optional popover is attached, so the popover is part of the
                // cell.
                var accountStatusCellHelper = accountStatusCell.Build();

                row.Cells = new List<PageDataTableCellModel>()
                            {
                                statusCell,
                                fullNameCell,
                                eMailCell,
                                companyCell,
                                roleCell,
                                packagesNumbeCell,
                                accountStatusCellHelper


                            };

                rows.Add(row);
            }

            return rows;
        }
        #endregion

    }
}
