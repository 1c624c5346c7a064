/*
 * Builds one page of drive-map rows for a paged data table that belongs to one item. The filter's
 * page size is first resolved by the base class and written back. The helper is then called twice
 * with the same item and query: once for the rows of the requested page and once for the total
 * match count. Each returned drive map is turned into a row by Map, and the rows are wrapped with
 * paging metadata.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.Portal.Code.CodeHelpers;
using System.Web.SessionState;
using TalleRex.WebPortal.Enums;
using TalleRex.WebPortal;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.Portal.Code.DataTableData.Tooltips;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Models.TooltipConfiguration;
using TalleRex.Providers.OS;

namespace TalleRex.Portal.Code.DataTableData
{
    public class EnterpriseStorageDriveMapsDataTable : PageControlDataTable
    {
        /// <summary>
        /// Created once per table instance and used for both the page query and the count query.
        /// </summary>
        private readonly EnterpriseStorageHelper _helper;
        public EnterpriseStorageDriveMapsDataTable()
        {
            _helper = new EnterpriseStorageHelper();
        }

        #region Public Methods

        public PageDataTableModel GetEnterpriseDriveMapsPaged(EnterpriseStorageDriveMapsFilter filter)
        {
            // The resolved size is stored back on the filter because the helper call and the
            // paging model both read PageSize.Value, which must be set from here on.
            filter.PageSize = UserPageSize(filter.PageSize);

            var maps = _helper.GetEnterpriseDriveMapsPaged(
                filter.ItemID,
                filter.Query,
                filter.PageSize.Value,
                filter.StartRowIndex,
                filter.SortColumnWay
                );

            // The count takes no paging or sort arguments, so TotalItems covers every match rather
            // than this page only.
            var totalItems = _helper.GetEnterpriseDriveMapsPagedCount(
                filter.ItemID,
                filter.Query
                );

            var collection = maps
               .Select((x) => Map(x, filter)).ToList();

            // Page is echoed from the filter unchanged, while the total comes from the separate
            // count query.
            return new PageDataTableModel(new PageDataTabelPagingModel
            {
                TotalItems = totalItems,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            }, collection);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Produces four cells in a fixed order: drive letter, label, mapped path and a delete
        /// command.
        /// </summary>
        private PageDataTableRowModel Map(MappedDrive model, EnterpriseStorageDriveMapsFilter filter)
        {
            var result = new PageDataTableRowModel
            {
                Cells = new List<PageDataTableCellModel>()
            };

            // The letter gets a trailing colon, so a drive letter of Z shows as "Z:".
            var nameCell = new DataTableHelper()
                           .AddImage(string.Empty, x => x.WithCssClass("drive-image"))
                           .AddText(string.Format("{0}:", model.DriveLetter), bold: true)
                           .Build();

            result.Cells.Add(nameCell);

            var descCell = new DataTableHelper()
                           .AddText(model.LabelAs, bold: true)
                           .Build();

            result.Cells.Add(descCell);

            var mapCell = new DataTableHelper()
                           .AddText(model.Folder.UncPath ?? model.Folder.Url.ToString(), bold: true)
                           .Build();
            result.Cells.Add(mapCell);

            var settingsCell = new DataTableHelper()
                               .AddRowCommand("DeleteItem", model.Folder.Name, x => x.WithConfirmation("Are you sure you want to delete selected map drive?")
                                                                                 .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                                                                                 .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", filter.Ctl)))
                               .Build();
            result.Cells.Add(settingsCell);

            return result;
        }
        #endregion Private Methods
    }
}
