/*
 * Lists the add-ons of the package named by filter.PackageId for the package edit view.
 * GetPackageAddons fetches every add-on in one service call and maps each row of the first table
 * through Map into five cells: plan link with description, quantity, purchase date, status and an
 * e-commerce flag. The total equals the fetched row count, so no paging happens on the server. A
 * column setting shows or hides the e-commerce column depending on the selected user's owner.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal.Controls;
using System.Web;
using TalleRex.WebPortal;
using TalleRex.Portal.Code.Helpers;


namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
    public class SpaceEditDetailsDataTable : PageControlDataTable
    {
        #region Actions 

        public PageDataTableModel GetPackageAddons(SpaceEditDetailsFilter filter)
        {
            // Any page size sent in the filter is replaced by the user's items-per-page setting.
            filter.PageSize = UsersHelper.GetDisplayItemsPerPage();

            DataSet ds = ES.Services.Packages.GetPackageAddons(filter.PackageId);
            // The total is the row count of the first table, so it equals the number of rows
            // mapped below.
            var totalRowsCount = ds.Tables[0].Rows.Count;

            var data = new List<PageDataTableRowModel>();

            if (ds != null)
                foreach (DataRow dr in ds.Tables[0].Rows) { data.Add(Map(dr, filter)); }

            var result = new PageDataTableModel(
                new PageDataTabelPagingModel { TotalItems = totalRowsCount, Page = filter.Page, PageSize = filter.PageSize.Value },
                data);

            // IsEcommerceManaged is visible only when the e-commerce service reports the selected
            // user's owner as an e-commerce owner.
            result.ColumnConfigurations.Add(new PageDataTableColumnConfiguration() { ColumnName = "IsEcommerceManaged", Visible = ES.Services.Ecommerce.IsEcommerceOwner(PanelSecurity.SelectedUser.OwnerId) });
            return result;
        }

        #endregion

        #region Private

        private PageDataTableRowModel Map(DataRow model, SpaceEditDetailsFilter filter)
        {
            // Create Row
            var row = new PageDataTableRowModel();
            // Create Cells
            row.Cells = new List<PageDataTableCellModel>();

            string planName = model.FieldString("PlanName", "");
            string planDescription = model.FieldString("PlanDescription", "");
            string comments = model.FieldString("Comments", "");
            string quantity = model.FieldString("Quantity", "");
            DateTime? oPurchaseDate = model.FieldDateTime("PurchaseDate");
            string purchaseDate = String.Empty;
            try
            {
                if (oPurchaseDate != null)
                    purchaseDate = oPurchaseDate.Value.ToShortDateString();
            }
            catch { }
            int StatusId = model.FieldInt("StatusID", 0);
            bool isEcommerceManaged = model.FieldBool("IsEcommerceManaged", false);

            // The bold plan name links to the add-on edit page with the comments as tooltip,
            // followed by a line break and the description, all in one cell.
            PageDataTableCellModel planNameDescCell = new DataTableHelper().AddLink(GetEditUrl(model, filter), x => {
                x.WithText(string.Format("<b>{0}</b>", planName)).WithTooltip(comments);
            }).AddText("<br />", x => { }, false).AddText(planDescription, x => { }, true).Build();
            row.Cells.Add(planNameDescCell);

            PageDataTableCellModel quantityCell = new DataTableHelper().AddText(quantity, x => { }, true).Build();
            row.Cells.Add(quantityCell);

            PageDataTableCellModel purchaseDateCell = new DataTableHelper().AddText(purchaseDate, x => { }, true).Build();
            row.Cells.Add(purchaseDateCell);

            // PanelFormatter turns the numeric status into its display name; a missing StatusID is
            // read as 0.
            PageDataTableCellModel statusCell = new DataTableHelper().AddText(PanelFormatter.GetPackageStatusName(StatusId), x => { }, true).Build();
            row.Cells.Add(statusCell);

            PageDataTableCellModel isEcommerceManagedCell = new DataTableHelper().AddInput(
                "IsEcommerceManaged",
                "",
                x =>
                {
                    // The checkbox only shows the stored flag and is read-only in the grid.
                    x.IsChecked(isEcommerceManaged).WithInputType("checkbox").Readonly(true);
                }).Build();
            row.Cells.Add(isEcommerceManagedCell);

            return row;
        }

        /// <summary>
        /// Builds an absolute edit URL that carries PackageAddonID as the key and SpaceID set to
        /// the row's own PackageID, along with the filter's Pid and Mid.
        /// </summary>
        private string GetEditUrl(DataRow model, SpaceEditDetailsFilter filter)
        {
            string packageAddonId = model.FieldString("PackageAddonID", "");
            string packageId = model.FieldString("PackageID", "");
            return VirtualPathUtility.ToAbsolute(EditUrl("PackageAddonID", packageAddonId, "edit_addon", filter.Pid, filter.Mid,
                new[] { "SpaceID=" + packageId }));
        }

        #endregion
    }
}
