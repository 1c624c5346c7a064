/*
 * Lists peer roles as grid rows. GetPeerRoles fetches all roles through the helper, sorts them by
 * name in memory, and maps each one to a row. Columns depend on the selected user's role:
 * administrators and resellers see a user column, and administrators also get an inheritable
 * checkbox. Every row ends with a Copy command. Nothing is paged.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
    public class PeerRolesDataTable : PageControlDataTable
    {
        private readonly UsersHelper _helper;
        public PeerRolesDataTable()
        {
            _helper = new UsersHelper();
        }

        public PageDataTableModel GetPeerRoles(PeerRolesFilter filter)
        {
            PeerRole[] roles = _helper.GetPeerRoles();

            // Any SortWay other than "asc", including null, sorts by name descending.
            if (filter.SortWay == "asc")
            {
                roles = roles.OrderBy(row => row.Name).ToArray();
            }
            else
            {
                roles = roles.OrderByDescending(row => row.Name).ToArray();
            }

            var resultRows = roles.Select(x => Map(x, filter)).ToList();

            // TotalItems is the full role count, because every role is returned in one page.
            return new PageDataTableModel(new PageDataTabelPagingModel { TotalItems = roles.Length }, resultRows);
        }
        private PageDataTableRowModel Map(PeerRole model, PeerRolesFilter filter)
        {
            var rowModel = new PageDataTableRowModel();
            rowModel.Cells = new List<PageDataTableCellModel>();

            // The edit link passes the selected user's id, not an owner taken from the role.
            PageDataTableCellModel nameCell = new DataTableHelper()
                .AddLink(
                    VirtualPathUtility.ToAbsolute(EditUrlStat(filter.Pid, "PeerRoles", "PeerRoleID", model.Id.ToString(), "edit_peerrole",
                        $"UserID={PanelSecurity.SelectedUserId}")),
                    x =>
                        x
                            .WithText(model.Name))
                .Build();

            rowModel.Cells.Add(nameCell);

            // These columns follow the selected user's role, not the effective user's, so the
            // header must use the same checks.
            if (PanelSecurity.SelectedUser.Role == UserRole.Administrator || PanelSecurity.SelectedUser.Role == UserRole.Reseller)
            {
                PageDataTableCellModel userCell = new DataTableHelper()
                    .AddText(GetRoleUsers(model.Id))
                    .Build();

                rowModel.Cells.Add(userCell);
            }



            if (PanelSecurity.SelectedUser.Role == UserRole.Administrator)
            {
                // Two inputs share one cell: the checkbox, whose value is the text "True" or
                // "False", and a hidden input holding the role id next to it.
                PageDataTableCellModel inheritCell = new DataTableHelper()
                    .AddInput("inherit", 
                        model.Inheritable.ToString(),
                     x=>
                        x.WithInputType("checkbox").IsChecked(model.Inheritable)
                    )
                    .AddInput("Id", 
                        model.Id.ToString(),
                     x=>
                        x.WithInputType("hidden").WithCssClass("hidden-id")
                    )
                    .Build();

                rowModel.Cells.Add(inheritCell);
            }

            // Copy is a row command carrying the role id as its argument, not a navigation link.
            PageDataTableCellModel copyCell = new DataTableHelper()
                .AddRowCommand("Copy", 
                    model.Id.ToString(),
                 x =>
                    x.WithText("Copy")
                )
                .Build();

            rowModel.Cells.Add(copyCell);

            return rowModel;
        }
        /// <summary>
        /// Makes one service call per rendered row and returns the call's result as a string.
        /// </summary>
        protected string GetRoleUsers(int roleId)
        {
            return ES.Services.Users.GetPeerRoleUsers(roleId).ToString();
        }
    }
}
