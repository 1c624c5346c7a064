/*
 * Builds one page of enterprise storage folder rows for a paged data table. The page size is
 * resolved first and written back to the filter. The helper then returns that page of folders,
 * narrowed by the query and a user login, and a count query with the same filters gives the total.
 * Map turns each folder into seven cells: a selection checkbox, an edit link, the quota in
 * gigabytes, placeholders for used space and drive letter that load asynchronously, the URL, and a
 * remove action. GetFolderEditUrl and ConvertMBytesToGb support Map and are public.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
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

namespace TalleRex.Portal.Code.DataTableData
{
    public class EnterpriseStorageFoldersDataTable : PageControlDataTable
    {
        private readonly EnterpriseStorageHelper _helper;
        /// <summary>
        /// Divisor used to turn the megabyte quota into gigabytes.
        /// </summary>
        private const int OneGb = 1024;
        private const string IsSelectedField = "hdnIsSelected";

        public EnterpriseStorageFoldersDataTable()
        {
            _helper = new EnterpriseStorageHelper();
        }

        #region Public Methods

        public PageDataTableModel GetEnterpriseFoldersPaged(EnterpriseStorageFoldersFilter filter)
        {
            // Must run before the helper call because PageSize.Value is read afterwards and must
            // have a value.
            filter.PageSize = UserPageSize(filter.PageSize);

            // The user-login filter is passed to both this call and the count call, so the total
            // matches the rows that can be paged through.
            var folders = _helper.GetEnterpriseFoldersPaged(
                filter.ItemID,
                filter.Query,
                filter.filterUserLogin,
                filter.PageSize.Value,
                filter.StartRowIndex,
                filter.SortColumnWay
                ).ToList();

            var totalItems = _helper.GetEnterpriseFoldersPagedCount(
                filter.ItemID,
                filter.Query,
                filter.filterUserLogin
                );

            var collection = folders.Select((x) => Map(x, filter)).ToList();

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
        /// The row's IsSelected and the checkbox's checked state both come from model.IsSelected,
        /// so the two stay consistent.
        /// </summary>
        private PageDataTableRowModel Map(SharedFolderViewMModel model, EnterpriseStorageFoldersFilter filter)
        {
            var result = new PageDataTableRowModel
            {
                Cells = new List<PageDataTableCellModel>(),
                IsSelected = model.IsSelected
            };

            var checkboxCell = new DataTableHelper()
                           .AddInput("chkSelectedFolderIds", model.Name.ToString(), x => x.WithInputType("checkbox").IsChecked(model.IsSelected))
                           .Build();

            result.Cells.Add(checkboxCell);

            var nameCell = new DataTableHelper()
                           .AddLink(VirtualPathUtility.ToAbsolute(GetFolderEditUrl(model.Name.ToString(), filter.Pid, filter.Mid)), x => x.WithText(model.Name))
                           .AddInput("Name", model.Name, x => x.WithInputType("hidden").WithCssClass("folder-name"))
                           .Build();
            result.Cells.Add(nameCell);

            var quotaCell = new DataTableHelper()
                            .AddText(ConvertMBytesToGb(model.FRSMQuotaMB) + " Gb")
                            .Build();
            result.Cells.Add(quotaCell);

            var usedCell = new DataTableHelper()
                          .AddAsyncSpaceUsages(OrganizationUsersHelper.GetThemedImage("loading.gif"), x => x.WithData("Name", model.Name)
                                                                                                            .WithData("itemId", filter.ItemID.ToString())
                                                                                                            .WithData("folderId", model.Id.ToString()))
                          .Build();
            result.Cells.Add(usedCell);

            var descriptionCell = new DataTableHelper()
                                  .AddText(model.Url)
                                  .Build();
            result.Cells.Add(descriptionCell);

            var driveMapCell = new DataTableHelper()
                               .AddImage(OrganizationUsersHelper.GetLetterImage())
                               .AddAsyncDriverLetter(OrganizationUsersHelper.GetThemedImage("loading.gif"), x => x.WithData("Name", model.Name)
                                                                                                                  .WithData("folderId", model.Id.ToString()))
                               .Build();

            result.Cells.Add(driveMapCell);

            var settingsCell = new DataTableHelper()
                               .AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"), x => x.OnClick("removeFolder('" + HttpUtility.JavaScriptStringEncode(model.Name) + "')").WithCssClass("pointer"))
                               .Build();
            result.Cells.Add(settingsCell);

            return result;
        }

        #endregion Private Methods

        /// <summary>
        /// The package id and item id come from the current panel security and request, not from
        /// the filter, while pid and mid come from the caller.
        /// </summary>
        public string GetFolderEditUrl(string folderName, string pid, int mid)
        {
            return this.EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "enterprisestorage_folder_settings_folder_permissions", pid, mid, "FolderID=" + folderName, "ItemID=" + PanelRequest.ItemID.ToString());
        }

        /// <summary>
        /// Rounds to two decimal places with the default banker's rounding of Math.Round on
        /// decimals. A null size converts to 0 and gives 0.
        /// </summary>
        public static decimal ConvertMBytesToGb(object size)
        {
            return Math.Round(Convert.ToDecimal(size) / +OneGb, 2);
        }


    }
}
