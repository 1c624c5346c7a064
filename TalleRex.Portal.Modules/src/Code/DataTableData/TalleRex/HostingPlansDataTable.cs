/*
 * Builds the hosting plans grid. GetRawHostingPlans fetches every plan as a DataSet through the
 * helper, sorts the rows in memory by the filter's column, and passes each row to Map, which turns
 * it into one list of cells. Which cells a row gets depends on the current user: an ecommerce
 * owner adds a read-only checkbox, and an administrator adds the server and tenant-availability
 * columns. Nothing is paged, so TotalItems is the full row count.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
    public class HostingPlansDataTable : PageControlDataTable
    {
        private readonly HostingPlansHelper _helper;
        public HostingPlansDataTable()
        {
            _helper = new HostingPlansHelper();
        }

        public PageDataTableModel GetRawHostingPlans(HostingPlansFilter filter)
        {
            // The whole result set is loaded in one call, and the filter's paging values are not
            // used here.
            DataSet data = _helper.GetRawHostingPlans();
            var resultRows = new List<PageDataTableRowModel>();
            // Stays 0 when the helper returns null, so the grid renders empty instead of failing.
            var totalItems = 0;

            if (data != null)
            {
                 // Only the first table of the DataSet is read.
                 DataTable dt = data.Tables[0];
                totalItems = dt.Rows.Count;
                // Values are compared as strings, so numeric columns sort lexically: "10" comes
                // before "9". Any SortWay other than "asc", including null, sorts descending. A
                // SortColumn missing from the table makes Field throw.
                foreach (DataRow row in filter.SortWay == "asc" ? dt.AsEnumerable().OrderBy(row=>row.Field<object>(filter.SortColumn)?.ToString()).AsEnumerable() : dt.AsEnumerable().OrderByDescending(row => row.Field<object>(filter.SortColumn)?.ToString()).AsEnumerable())
                {
                    resultRows.Add(Map(row, filter));
                }
            }
            return new PageDataTableModel(new PageDataTabelPagingModel { TotalItems = totalItems }, resultRows);
        }
        /// <summary>
        /// Cells are appended in column order, so the conditional cells below shift every later
        /// column and must match the grid's header for the same user.
        /// </summary>
        private PageDataTableRowModel Map(DataRow model, HostingPlansFilter filter)
        {
            var rowModel = new PageDataTableRowModel();
            rowModel.Cells = new List<PageDataTableCellModel>();
            var planId = model.FieldString("PlanID");
            var userId = model.FieldString("UserID");
            var planName = model.FieldString("PlanName");
            var description = model.FieldString("PlanDescription");
            var ecommerceEnabled = model.FieldBool("EcommerceEnabled");
            var packagesNumber = model.FieldString("PackagesNumber");
            var serverId = model.FieldInt("ServerId");
            var serverName = model.FieldString("ServerName");
            var isAvailableForTenants = model.FieldBool("InheritableByReseller");

            // The name is encoded for the link text, then "&#39;" is turned back into a literal
            // apostrophe. The description stays fully encoded.
            PageDataTableCellModel cell = new DataTableHelper()
                    .AddLink(
                        VirtualPathUtility.ToAbsolute(EditUrlStat(filter.Pid, "HostingPlans", "PlanID", planId, "edit_plan",
                            $"UserID={userId}")),
                        x =>
                            x
                                .WithText(planName.EncodeOld().Replace("&#39;", "\'")).WithCssClass("bold br-line"))
                    .AddNewLine()
                    .AddText(description.EncodeOld(), null, false)
                    .Build();

            rowModel.Cells.Add(cell);

            // This check runs once per row, which is one service call per plan.
            if(ES.Services.Ecommerce.IsEcommerceOwner(PanelSecurity.SelectedUserId))
            {
                var ecommerceEnabledCell = new DataTableHelper().AddInput("EcommerceEnabled", "EcommerceEnabled",
                        x => x.WithInputType("checkbox").IsChecked(ecommerceEnabled).Readonly(true)
                    )
                    .Build();

                rowModel.Cells.Add(ecommerceEnabledCell);
            }

            // The Copy link reuses the edit_plan target and adds TargetAction=Copy to the same
            // plan and user parameters.
            PageDataTableCellModel additionalColumnCell = new DataTableHelper()
                .AddLink(
                    VirtualPathUtility.ToAbsolute(EditUrlStat(filter.Pid, "HostingPlans", "PlanID", planId, "edit_plan",
                        $"UserID={userId}", "TargetAction=Copy")),
                    x =>
                        x
                            .WithText("Copy")
                )
                .Build();

            rowModel.Cells.Add(additionalColumnCell);

            // The admin-only columns are keyed on the effective user's role, while the ecommerce
            // check above uses the selected user.
            if (PanelSecurity.EffectiveUser.Role == UserRole.Administrator)
            {
                PageDataTableCellModel serverNameCell = new DataTableHelper()
                    .AddText(GetServer(serverId, serverName))
                    .Build();

                rowModel.Cells.Add(serverNameCell);
            }

            PageDataTableCellModel countCell = new DataTableHelper()
                    .AddText(packagesNumber)
                    .Build();

            rowModel.Cells.Add(countCell);

            if (PanelSecurity.EffectiveUser.Role == UserRole.Administrator)
            {
                PageDataTableCellModel isAvailableForTenantsCell = new DataTableHelper()
                    .AddText(isAvailableForTenants ? "Yes" : "No")
                    .Build();

                rowModel.Cells.Add(isAvailableForTenantsCell);
            }

            return rowModel;
        }
        /// <summary>
        /// If ServerName is null, no lookup is made and the localized "Unknown" text is returned.
        /// Otherwise the shown name comes from the server lookup, not from the row, and a null
        /// lookup result also falls back to "Unknown".
        /// </summary>
        private string GetServer(int ServerId,string ServerName)
        {
            var server = ServerName != null ? ES.Services.Servers.GetServerShortDetails(ServerId) : null;
            ServerName = server?.ServerName;
            return ServerName ?? OrganizationUsersHelper.GetLocalizedString("Text.Unknown", "hostingplans");
        }

    }
}
