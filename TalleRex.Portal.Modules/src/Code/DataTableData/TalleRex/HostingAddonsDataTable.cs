/*
 * Builds the table of hosting add-ons. The helper returns the raw data as a DataSet; its first
 * table is sorted by the filter's column and direction, and each row is mapped to cells. Map adds
 * an edit link and a copy link built on the same edit_addon URL, plus two columns that appear only
 * for certain viewers, so the number of cells per row depends on who is looking.
 */
using TalleRex.Portal.Code.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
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

namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
    public class HostingAddonsDataTable : PageControlDataTable
    {
        private readonly HostingPlansHelper _helper;

        public HostingAddonsDataTable()
        {
            _helper = new HostingPlansHelper();
        }

        public PageDataTableModel GetRawHostingAddons(HostingAddonsFilter filter)
        {
            var data = _helper.GetRawHostingAddons();
            // The count stays 0 when the helper returns null, which gives an empty table.
            var count = 0;

            var rows = new List<PageDataTableRowModel>();

            if (data != null)
            {
                DataTable Addons = data.Tables[0];
                count = Addons.Rows.Count;
                // Only a SortWay of exactly "asc" sorts ascending; any other value, null included,
                // sorts descending. Values are compared as strings, so "10" sorts before "9".
                // SortColumn must name a column of the table, or Field throws.
                IEnumerable<DataRow> Addon = (filter.SortWay == "asc") ? Addons.AsEnumerable().OrderBy(row => Convert.ToString(row.Field<object>(filter.SortColumn))) : Addons.AsEnumerable().OrderByDescending(order => Convert.ToString(order.Field<object>(filter.SortColumn))); ;
                foreach (var row in Addon)
                {
                    rows.Add(Map(row, filter));
                }
            }

            // build the response
            return new PageDataTableModel(new PageDataTabelPagingModel
            {
                // total items
                TotalItems = count,
            }, rows);
        }

        private PageDataTableRowModel Map(DataRow model, HostingAddonsFilter filter)
        {
            var res = new PageDataTableRowModel();
            res.Cells = new List<PageDataTableCellModel>();

            var PlanId = model.FieldString("PlanID");
            var UserId = model.FieldString("UserID");
            var PlanName = model.FieldString("PlanName");
            var PlanDescription = model.FieldString("PlanDescription");
            var EcommerceEnabled = model.FieldBool("EcommerceEnabled");
            var PackagesNumber = model.FieldString("PackagesNumber");
            var InheritableByReseller = model.FieldBool("InheritableByReseller");

            // The plan name is HTML-encoded for display, with encoded apostrophes turned back into
            // plain ones; the description under it is encoded without that change.
            PageDataTableCellModel NameLink = new DataTableHelper()
                .AddLink(VirtualPathUtility.ToAbsolute(EditUrlStat(filter.Pid, "HostingAddons", "PlanID", PlanId, "edit_addon", "UserID=" + UserId)),
                    x => x.WithText(PortalAntiXSS.EncodeOld(PlanName).Replace("&#39;", "'")).WithCssClass("bold br-line")
                ).AddNewLine()
                .AddText(PortalAntiXSS.EncodeOld(PlanDescription)
                ).Build();
            res.Cells.Add(NameLink);

            // The read-only ecommerce checkbox is added only when the selected user is an
            // ecommerce owner, so rows have one cell fewer otherwise.
            if (ES.Services.Ecommerce.IsEcommerceOwner(PanelSecurity.SelectedUserId))
            {
                PageDataTableCellModel ActiveLink = new DataTableHelper()
                    .AddInput("EcommerceEnabled", "EcommerceEnabled", x =>
                        x.WithInputType("checkbox").IsChecked(EcommerceEnabled).Readonly(true)
                    ).Build();

                res.Cells.Add(ActiveLink);
            }

            // The copy link is the same edit_addon URL with TargetAction=Copy added.
            PageDataTableCellModel CopyLink = new DataTableHelper()
                .AddLink(VirtualPathUtility.ToAbsolute(EditUrlStat(filter.Pid, "HostingAddons", "PlanID", PlanId, "edit_addon", "UserID=" + UserId, "TargetAction=Copy")),
                    x => x.WithText("Copy")
                ).Build();
            res.Cells.Add(CopyLink);

            PageDataTableCellModel PackagesNumberField = new DataTableHelper()
                .AddText(PackagesNumber, null, true).Build();
            res.Cells.Add(PackagesNumberField);
            // The inheritable-by-reseller column is added only when the effective user is an
            // administrator.
            if (PanelSecurity.EffectiveUser.Role == UserRole.Administrator)
            {
                PageDataTableCellModel InheritableByResellerField = new DataTableHelper()
                    .AddText((InheritableByReseller) ? "Yes" : "No", null, true).Build();
                res.Cells.Add(InheritableByResellerField);
            }

            return res;
        }
    }
}
