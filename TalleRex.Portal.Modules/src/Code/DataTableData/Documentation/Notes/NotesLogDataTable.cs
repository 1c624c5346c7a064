/*
 * Builds one page of a note's change log. The filter's NoteId, search and sort values go to
 * DocumentationHelper, and the total comes from a separate count call. Each log entry becomes a
 * three-cell row.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.WebPortal.Models.Filters.Documentation.Notes;

namespace TalleRex.Portal.Code.DataTableData.Documentation.Notes
{
    public class NotesLogDataTable : PageControlDataTable
    {
        private readonly DocumentationHelper _helper;

        public NotesLogDataTable()
        {
            _helper = new DocumentationHelper();
        }

        public PageDataTableModel GetNotesLogPage(NotesLogFilter filter)
        {
            // Writes the normalized page size back, so the paging model reports the size that was
            // actually queried.
            filter.PageSize = UserPageSize(filter.PageSize);
            var maximumRows = filter.PageSize.Value;
            var startRowIndex = filter.StartRowIndex;

            var notes = _helper.GetNotesLogPaged(filter.NoteId, filter.FilterColumn, filter.Query, filter.SortColumnWay,
                maximumRows, startRowIndex);
            // Read after the page query from the same helper instance, since it takes no filter
            // arguments.
            var notesCount = _helper.GetNotesLogPagedCount();

            var noteList = notes
                .Select(x => Map(x,filter)).ToList();

            return new PageDataTableModel(
                new PageDataTabelPagingModel {TotalItems = notesCount, Page = filter.Page, PageSize = filter.PageSize.Value}, noteList);
        }

        private PageDataTableRowModel Map(NotesLog noteLog, NotesLogFilter filter)
        {
            var row = new PageDataTableRowModel();
            
            var userNameTextCell = new DataTableHelper()
                .AddText(noteLog.UserName, null, true)
                .Build();
            row.Cells.Add(userNameTextCell);

            // DateTime.ToString() with no format uses the current culture, so the date text varies
            // with the thread's culture.
            var createatTextCell = new DataTableHelper()
                .AddText(noteLog.CreatedDate.ToString(), null, true)
                .Build();
            row.Cells.Add(createatTextCell);

            var commentTextCell = new DataTableHelper()
                .AddText(noteLog.Comment, x => x.WithCssClass("comment"),true)
                .Build();
            row.Cells.Add(commentTextCell);

            // The final cell order is user name, creation date, comment; only the comment cell
            // gets the comment CSS class.
            row.Cells = new List<PageDataTableCellModel>{userNameTextCell,createatTextCell,commentTextCell};
            return row;
        }


    }
}
