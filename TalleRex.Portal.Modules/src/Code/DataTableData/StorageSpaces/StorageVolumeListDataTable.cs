/*
 * Builds one page of storage volume rows for a paged data table. The page size is normalized
 * first, then the helper is asked for one slice of volumes and for the total count matching the
 * same query. Each volume becomes a row of four cells: the name as an EditStorageVolume command,
 * then total, used and actually used sizes in GB. A delete command is added to the last cell only
 * for volumes that report no used bytes and are flagged empty.
 */
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.StorageSpaces;
using TalleRex.Providers.StorageSpaces.S2D;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using S2dModels = TalleRex.Providers.StorageSpaces.S2D;
using TalleRex.WebPortal.Code;
using TalleRex.Portal.Code.DataTableData.Helpers;

namespace TalleRex.Portal.Code.DataTableData.StorageSpaces
{
    public class StorageVolumeListDataTable : PageControlDataTable
    {
        private readonly SsHelper _helper;
        public StorageVolumeListDataTable()
        {
            this._helper = new SsHelper();
        }

        public PageDataTableModel GetStorageVolumePaged(StorageSpacesListFilter filter)
        {
            // Normalized once and written back so the fetch and the paging model below use the
            // same size.
            filter.PageSize = UserPageSize(filter.PageSize);
            var data = this._helper.GetStorageVolumePaged((int)filter.PageSize, filter.StartRowIndex, filter.SortColumnWay, filter.Query);
            // The count takes only the query, not start row or sort, so TotalItems covers every
            // match rather than just this page.
            var totalItems = this._helper.GetStoragVolumePagedCount(filter.Query);

            var pageData = data.Select(x => Map(x, filter)).ToList();
            return new PageDataTableModel(new PageDataTabelPagingModel()
            {
                TotalItems = totalItems,
                Page = filter.Page,
                PageSize = (int)filter.PageSize
            },
            pageData);
        }

        /// <summary>
        /// Each row always gets exactly four cells in a fixed order: name, total, used, actually
        /// used.
        /// </summary>
        private PageDataTableRowModel Map(global::TalleRex.Providers.StorageSpaces.S2D.StorageVolume data, StorageSpacesListFilter filter)
        {
            var item = new PageDataTableRowModel { Cells = new List<PageDataTableCellModel>() };

            // The name cell is a row command carrying the volume Id, styled to look like a link.
            var name = new DataTableHelper().AddRowCommand("EditStorageVolume", data.Id.ToString(), x =>
            {
                x.WithText(data.Name, y =>
                {
                    y.WithCssClass("a-like");
                });
            }).Build();
            item.Cells.Add(name);

            var cell2 = new DataTableHelper().AddText(this.ConvertBytesToGb(data.TotalSizeBytes) + " Gb").Build();
            item.Cells.Add(cell2);
            var cell3 = new DataTableHelper().AddText(this.ConvertBytesToGb(data.UsedSizeBytes) + " Gb").Build();
            item.Cells.Add(cell3);
            // Left unbuilt so the delete command can be added to this same cell before Build.
            var cell4 = new DataTableHelper().AddText(this.ConvertBytesToGb(data.ActuallyUsedSizeBytes) + " Gb");

            // Both checks must hold; a volume with zero used bytes that is not flagged empty gets
            // no delete icon.
            if (data.UsedSizeBytes == 0 && data.IsEmpty)
            {
                cell4.AddRowCommand("DeleteItem", data.Id.ToString(), x =>
                {
                    x.WithConfirmation("Confirming Deletion will result in the deletion of all files on this volume.")
                    .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"), y =>
                    {
                        y.WithCssClass("pull-right");
                    });
                });
            }

            item.Cells.Add(cell4.Build());

            return item;
        }

        /// <summary>
        /// Divides by 1024 three times and rounds to two decimals, e.g. 1610612736 bytes gives 1.5,
        /// shown as "1.50 Gb" by the callers above.
        /// </summary>
        public decimal ConvertBytesToGb(object size)
        {
            return Math.Round(Convert.ToDecimal(size) / 1024 / 1024 / 1024, 2);
        }
    }
}
