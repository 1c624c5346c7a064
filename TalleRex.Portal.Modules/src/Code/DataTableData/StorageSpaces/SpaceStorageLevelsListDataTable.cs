/*
 * Builds one page of storage space levels for a data table. Paging, sorting and the search query
 * are passed to SsHelper, which returns the page and the total match count in two separate calls.
 * Each level becomes a row with three cells: an edit command on its name, its description, and a
 * delete command. The delete command appears only when no storage space uses the level, so every
 * row costs one extra service call.
 */
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.PageLinks;
using System.Collections.Generic;
using System.Linq;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.Providers.StorageSpaces;
using TalleRex.WebPortal.Models.Filters.StorageSpaces;
using TalleRex.Portal.Code.DataTableData.Helpers;

namespace TalleRex.Portal.Code.DataTableData.StorageSpaces
{
    public class SpaceStorageLevelsListDataTable : PageControlDataTable
    {
        /// <summary>
        /// A single helper per instance serves both the page query and the count query.
        /// </summary>
        private readonly SsHelper _helper;

        public SpaceStorageLevelsListDataTable()
        {
            _helper = new SsHelper();
        }

        public PageDataTableModel GetStorageSpaceLevelsPaged(SpaceStorageLevelsListFilter filter)
        {
            filter.PageSize = UserPageSize(filter.PageSize);

            var spaces = _helper.GetStorageSpaceLevelsPaged(filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay, filter.Query);
            // The count uses the same query but no paging, so TotalItems covers all matches, not
            // just this page.
            var count = _helper.GetStorageSpaceLevelsPagedCount(filter.Query);

            var rows = spaces.Select(x => Map(x, filter)).ToList();

            return new PageDataTableModel(new PageDataTabelPagingModel()
            {
                TotalItems = count,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            },
                rows);
        }

        private PageDataTableRowModel Map(StorageSpaceLevel data, SpaceStorageLevelsListFilter filter)
        {
            var row = new PageDataTableRowModel { Cells = new List<PageDataTableCellModel>() };

            // The name is shown as a link-styled EditSsLevel row command whose argument is the
            // level Id.
            PageDataTableCellModel name = new DataTableHelper().AddRowCommand("EditSsLevel", data.Id.ToString(),
                    x => x.WithText(data.Name, y => y.WithCssClass("a-like")))
                .Build();

            row.Cells.Add(name);

            var desc = new DataTableHelper()
                .AddText(data.Description)
                .Build();
            row.Cells.Add(desc);

            // The cell starts as empty text, so every row keeps the same number of cells even when
            // deletion is hidden.
            var image = new DataTableHelper().AddText(string.Empty);
            // The Id is parsed back to an int, with -1 as the fallback if parsing fails.
            if (!CheckLevelIsInUse(Utils.ParseInt(data.Id.ToString(), -1)))
            {
                image.AddRowCommand("DeleteItem", data.Id.ToString(),
                    x => x.WithConfirmation("Are you sure you want to delete selected storage space level?")
                        .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"), y => y.WithCssClass("pull-right"))
               );
            }

            row.Cells.Add(image.Build());

            return row;
        }

        protected bool CheckLevelIsInUse(int levelId)
        {
            // A level counts as in use as soon as any storage space references it.
            var spacesWithLevel = ES.Services.StorageSpaces.GetStorageSpacesByLevelId(levelId);
            return spacesWithLevel.Any();
        }

    }
}
