/*
 * Builds one page of personal folder rows for a paged data table that belongs to one item. The
 * flow is the same as the other storage tables: the page size is resolved and stored on the
 * filter, the helper returns the requested page and a separate total count for the same item and
 * query, and Map builds each row. Rows are keyed by account id rather than folder name and carry
 * no remove action, so each row has six cells. Quotas are shown in gigabytes through
 * ConvertMBytesToGb.
 */
using System;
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

namespace TalleRex.Portal.Code.DataTableData
{
    public class EnterpriseStoragePersonalFoldersDataTable : PageControlDataTable
    {
        private readonly EnterpriseStorageHelper _helper;
        public EnterpriseStoragePersonalFoldersDataTable()
        {
            _helper = new EnterpriseStorageHelper();
        }

        #region Public Methods

        public PageDataTableModel GetPersonalFoldersPaged(EnterpriseStoragePersonalFoldersFilter filter)
        {
            // Written back first because PageSize.Value is read by the helper call and by the
            // paging model.
            filter.PageSize = UserPageSize(filter.PageSize);

            var folders = _helper.GetPersonalFoldersPaged(
                filter.ItemID,
                filter.Query,
                filter.PageSize.Value,
                filter.StartRowIndex,
                filter.SortColumnWay
                ).ToList();

            // Uses the same item and query as the page call but no paging, so it counts every
            // matching folder.
            var totalItems = _helper.GetPersonalFoldersPagedCount(filter.ItemID,
                filter.Query);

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
        /// Unlike the shared folder table, this row has no IsSelected state and no delete cell, so
        /// only six cells are added.
        /// </summary>
        private PageDataTableRowModel Map(SharedFolderViewMModel model, EnterpriseStoragePersonalFoldersFilter filter)
        {
            var result = new PageDataTableRowModel
            {
                Cells = new List<PageDataTableCellModel>()
            };

            var checkboxCell = new DataTableHelper()
                               .AddInput("chkSelectedFolderIds", model.AccountID.ToString(), x => x.WithInputType("checkbox"))
                               .Build();

            result.Cells.Add(checkboxCell);

            var nameCell = new DataTableHelper()
                           .AddLink(OrganizationUsersHelper.GetPersonalFolderEditUrl(model.AccountID, filter.Pid), x => x.WithText(model.Name)
                                                                                                                         .WithCssClass("text-break-word"))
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

            return result;
        }
        #endregion Private Methods

        /// <summary>
        /// Divides by 1024 and rounds to two decimals, so 1000 MB gives 0.98. A null size converts
        /// to 0.
        /// </summary>
        public static decimal ConvertMBytesToGb(object size)
        {
            return Math.Round(Convert.ToDecimal(size) / +1024, 2);
        }
    }
}
