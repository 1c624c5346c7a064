/*
 * Loads one page of abandoned drive maps for an item from the cloud-folders service and turns each
 * into a grid row. The service returns both the page and the record count, so one call feeds the
 * rows and the pager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.DataTableData.Interfaces;
using TalleRex.Providers.OS;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.Portal.Code.DataTableData
{
    public class EnterpriseAbandonedDriveMapsDataTable : PageControlDataTable
    {
        public PageDataTableModel GetEnterpriseAbandonedDriveMapsPaged(EnterpriseStorageFoldersFilter filter)
        {
            filter.PageSize = UserPageSize(filter.PageSize);

            var paged = ES.Services.CloudFolders.GetEnterpriseAbandonedDriveMapsPaged(filter.ItemID,
                filter.Query, filter.SortColumnWay, filter.StartRowIndex, filter.PageSize.Value);
            // A null page is replaced by an empty array, so the mapping below yields no rows
            // instead of failing on a null source.
            var list = paged.PageItems ?? new MappedDrive[0];

            // The total is the server's count of the abandoned maps matching the same item and
            // query as the page, so the pager matches the filtered rows.
            var itemsCount = paged.RecordsCount;

            var mappedItems = list.ToList().Select(x => this.Map(x)).ToList();

            return new PageDataTableModel(new PageDataTabelPagingModel { TotalItems = itemsCount, Page = filter.Page, PageSize = filter.PageSize.Value }, mappedItems);
        }

        private PageDataTableRowModel Map(MappedDrive model)
        {
            var line = new PageDataTableRowModel { Cells = new List<PageDataTableCellModel>() };

            // The checkbox carries the drive's Path as its value and always starts unchecked.
            var chkCell = new DataTableHelper()
                .AddInput("chkSelectedDrivePaths", model.Path, x => x.WithInputType("checkbox").IsChecked(false))
                .Build();

            line.Cells.Add(chkCell);

            // The image and the drive letter share one cell, and the letter gets a colon appended,
            // so drive Z shows as "Z:".
            var imageCell = new DataTableHelper()
                .AddImage(String.Empty, x => x.WithCssClass("drive-image"))
                .AddText($"{model.DriveLetter}:", bold: true)
                .Build();

            line.Cells.Add(imageCell);

            var labelCell = new DataTableHelper()
                .AddText(model.LabelAs, bold: true)
                .Build();

            line.Cells.Add(labelCell);

            // The Add calls set the column order: checkbox, drive, label, path.
            var pathCell = new DataTableHelper()
                .AddText(model.Path, bold: true)
                .Build();

            line.Cells.Add(pathCell);


            return line;
            
        }
    }
}
