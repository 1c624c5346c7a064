/*
 * Builds the data table of email security routes for the user taken from the current request.
 * Routes come from the enterprise server email security service, are sorted as the filter asks,
 * and each becomes a row of cells. The UserID property resolves the owner from the space or the
 * request, and its result drives the fetch, the edit links and the delete check. Each row links to
 * the route's edit page and gets a delete command only when the role check and the ownership check
 * both pass.
 */
using TalleRex.Portal.Code.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Net.Http;
using System.Net.Http.Headers;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;
using TalleRex.WebPortal.Code;
using System.Data;
using TalleRex.WebPortal.Models.Filters.RDS;
using TalleRex.EnterpriseServer;
using ES = TalleRex.WebPortal.ES;
using TalleRex.Providers.OS;
using System.Data.SqlClient;
using System.Drawing.Imaging;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using TalleRex.EnterpriseServer.Base.OS;

namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
    public class EmailSecurityRoutesDataTable: PageControlDataTable
    {
        /// <summary>
        /// Resolved again on every access: a positive SpaceID gives the owner of that cached
        /// package, otherwise a request UserID above 1 is used, and anything else gives 0; for
        /// example SpaceID 0 with UserID 1 yields 0.
        /// </summary>
        private int UserID { get {
                int itemId = PanelRequest.SpaceID;
                if (itemId > 0)
                {
                    var package = PackagesHelper.GetCachedPackage(itemId);
                    return package.UserId;
                }

                int userId = PanelRequest.UserID;
                if (userId > 1)
                {
                    return userId;
                }
                return 0;
            } }

        public PageDataTableModel GetEmailSecurityRoutes(EmailSecurityRoutesFilter filter)
        {
            var data = new List<EmailSecurityRoute>();

            // A null result from the service counts as no routes and gives an empty table.
            var rawData = ES.Services.EmailSecurity.GetEmailSecurityRoutes(UserID);
            if (rawData != null)
            {
                data.AddRange(rawData);
            }

            // SortData may replace the list, so it is passed by ref, and the rows are then mapped
            // in the sorted order.
            SortData(ref data, filter);

            var rows = data.Select(x => Map(x, filter)).ToList();

            // TotalItems is the full route count, because no page slice is taken here.
            return new PageDataTableModel(new PageDataTabelPagingModel
            {
                // total items
                TotalItems = data.Count
            }, rows);
        }

        /// <summary>
        /// UserID is added only when it is above 1, while SpaceID is always added, even when it is
        /// 0.
        /// </summary>
        public string GetEditUrl(string itemId, EmailSecurityRoutesFilter filter)
        {
            var parms = new List<string>();
            if (UserID > 1)
            {
                parms.Add("UserID=" + UserID);
            }
            parms.Add("SpaceID=" + filter.SpaceID);
            return EditUrlStat(filter.Pid, "EmailSecurityRoutes", "ItemID", itemId, "edit_item", parms.ToArray());
        }

        private PageDataTableRowModel Map(EmailSecurityRoute data, EmailSecurityRoutesFilter filter)
        {
            var res = new PageDataTableRowModel
            {
                Cells = new List<PageDataTableCellModel>()
            };

            // The first cell shows the display name, or the shared SystemRoute text when that name
            // is null or blank, and the second cell shows the raw name; both link to the same edit
            // URL.
            PageDataTableCellModel editLink = new DataTableHelper()
                .AddLink(
                    VirtualPathUtility.ToAbsolute(GetEditUrl(data.ID.ToString(), filter)),
                    x => x
                        .WithText(GetDisplayName(data.DisplayName))
                ).Build();

            res.Cells.Add(editLink);

            var nameField = new DataTableHelper()
                .AddLink(
                    VirtualPathUtility.ToAbsolute(GetEditUrl(data.ID.ToString(), filter)),
                    x => x
                        .WithText(data.Name)
                );

            res.Cells.Add(nameField.Build());

            // The commands cell starts with an empty text entry, so the cell exists on every row
            // even when no delete command is added.
            var commands = new DataTableHelper()
                    .AddText(string.Empty, null, true);

            // Routes with UserId 0 need the EmailSecurityRoutes right, and routes with a positive
            // UserId need the CustomerEmailSecurityRoutes right; a negative UserId matches
            // neither.
            if ((data.UserId == 0 && PeerRoleHelper.IsDeletableOrAdmin("EmailSecurityRoutes", "")) ||
                ((data.UserId > 0 && PeerRoleHelper.IsDeletableOrAdmin("CustomerEmailSecurityRoutes", ""))))
            {
                // Even with that right, delete is offered only when the request carries no UserID
                // or the route belongs to the resolved user.
                if (PanelRequest.UserID == 0 || data.UserId == UserID)
                {
                    commands
                        .AddRowCommand("DeleteItem", data.ID.ToString(), x => x
                            .WithConfirmation("Remove this item?")
                            .WithImage(DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                        );
                }
            }

            res.Cells.Add(commands.Build());

            return res;
        }

        private string GetDisplayName(string name)
        {
            if (name == null || String.IsNullOrWhiteSpace(name.ToString()))
            {
                return PortalUtils.GetSharedLocalizedString("TalleRex", "SystemRoute.Text");
            }

            return name.ToString();
        }

        private void SortData(ref List<EmailSecurityRoute> data, EmailSecurityRoutesFilter filter)
        {
            // No SortColumn leaves the order unchanged; any way other than "desc", none included,
            // sorts ascending.
            switch ((filter.SortColumn ?? string.Empty).ToLower())
            {
                // Both SortColumn and SortWay are lowercased first, so "Name" with "DESC" sorts by
                // name descending; OrderBy is stable, so equal names keep the order the service
                // returned.
                case "name":
                    data = (filter.SortWay ?? string.Empty).ToLower() == "desc"
                        ? data.OrderByDescending(x => x.Name).ToList()
                        : data.OrderBy(x => x.Name).ToList();
                    break;
                case "displayname":
                    data = (filter.SortWay ?? string.Empty).ToLower() == "desc"
                        ? data.OrderByDescending(x => x.DisplayName).ToList()
                        : data.OrderBy(x => x.DisplayName).ToList();
                    break;
                default:
                    break;
            }
        }
    }
}
