/*
 * Builds one page of the enterprise cloud folders dashboard table. The public method normalizes
 * the page size, then asks the storage helper for one page of folders and for the total count
 * using the same item, query and user login. Each folder becomes a row of four cells: name, URL,
 * size and drive mapping. The size cell shows a loading image and empty text, and carries hidden
 * inputs with the usage percentage, organization id, and quota and size in gigabytes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Tools;

namespace TalleRex.Portal.Code.DataTableData.ExchangeServer
{
    public class CloudFoldersDashboardDataTable : PageControlDataTable
    {
        #region Fields

        private readonly EnterpriseStorageHelper _helper;
        private const int OneGb = 1024;

        #endregion

        public CloudFoldersDashboardDataTable()
        {
            _helper = new EnterpriseStorageHelper();
        }

        public PageDataTableModel GetCloudFoldersDashboardPaged(EnterpriseStorageFoldersFilter filter)
        {
            // The page size is normalized before the fetch so that the query and the returned
            // paging model use the same value.
            filter.PageSize = UserPageSize(filter.PageSize);

            var list = _helper.GetEnterpriseCloudFoldersPaged(
                           filter.ItemID, filter.Query, filter.filterUserLogin, (int)filter.PageSize,
                           filter.StartRowIndex, filter.SortColumnWay, filter.SortWay, filter.SortColumn).ToList();
            // The count call gets no paging or sort arguments, so TotalItems covers every matching
            // folder, not just this page.
            var totalItems = _helper.GetEnterpriseFoldersPagedCount(
                               filter.ItemID, filter.Query, filter.filterUserLogin);
            var mappedModel = list.Select(x => this.Map(x, filter)).ToList();

            return new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = totalItems,
                    Page = filter.Page,
                    PageSize = (int)filter.PageSize
                }, mappedModel);
        }

        private PageDataTableRowModel Map(SharedFolderViewMModel model, EnterpriseStorageFoldersFilter filter)
        {
            var tableRow = new PageDataTableRowModel
            {
                Cells = new List<PageDataTableCellModel>(),
                IsSelected = model.IsSelected
            };

            // The hidden input with class folder-name carries the folder name alongside the
            // visible text.
            var folderName = new global::TalleRex.WebPortal.Code.DataTableHelper().AddText(model.Name, null, true)
                .AddInput("Name", model.Name, x => x.WithInputType("hidden").WithCssClass("folder-name")).Build();
            tableRow.Cells.Add(folderName);

            var folderUrl = new global::TalleRex.WebPortal.Code.DataTableHelper().AddText(model.Url, null, true).Build();
            tableRow.Cells.Add(folderUrl);

            // The visible size text is left empty. The figures for it travel in hidden inputs, and
            // quota and size are written with the invariant culture so the decimal separator is
            // always a dot.
            var totalSize = new global::TalleRex.WebPortal.Code.DataTableHelper()
                .AddImage(OrganizationUsersHelper.GetThemedImage("loading.gif"), x => x.WithCssClass("folder-size-load-image"))
                .AddText("", x => x.WithCssClass("folder-size-text"), true)
                .AddInput("folderAllocatedSpace", model.UsedSpaceInPer.ToString(), x => x.WithInputType("hidden").WithCssClass("folder-allocated-space"))
                .AddInput("folderOrganizationId", model.OrganizationId.ToString(), x => x.WithInputType("hidden").WithCssClass("folder-organization-id"))
                .AddInput("folderQuota", ConvertMBytesToGb(model.FRSMQuotaMB).ToString(CultureInfo.InvariantCulture), x => x.WithInputType("hidden").WithCssClass("folder-quota"))
                .AddInput("folderSize", ConvertMBytesToGb(model.Size).ToString(CultureInfo.InvariantCulture), x => x.WithInputType("hidden").WithCssClass("folder-size"))
                .Build();
            tableRow.Cells.Add(totalSize);

            // A letter "F" is shown as " F:". A null or empty letter is shown as "not mapped".
            var driveLetter = !string.IsNullOrEmpty(model.DriverLetter) ? " " + model.DriverLetter + ":" : "not mapped";
            var folderMapping = new global::TalleRex.WebPortal.Code.DataTableHelper()
                .AddImage(OrganizationUsersHelper.GetLetterImage())
                .AddText(driveLetter, x => x.WithCssClass("folder-drive-text"), true)
                .Build();
            tableRow.Cells.Add(folderMapping);

            return tableRow;
        }

        /// <summary>
        /// Divides megabytes by 1024 and rounds to two places. For example, 1500 becomes 1.46484375
        /// and then 1.46. Convert.ToDecimal turns a null value into 0, and Math.Round's default
        /// rounds midpoints to even.
        /// </summary>
        private static decimal ConvertMBytesToGb(object size)
        {
            return Math.Round(Convert.ToDecimal(size) / OneGb, 2);
        }
    }
}
