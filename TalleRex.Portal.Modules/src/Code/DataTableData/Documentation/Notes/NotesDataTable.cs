/*
 * Builds one page of the notes table. GetNotesPage normalizes paging, picks whose notes to query,
 * and fetches the page and the total count through one DocumentationHelper. Map then turns each
 * note into a seven-cell row through DataTableRowNote. The role check and the available hours do
 * not depend on the note, so they are computed once per page and handed to every row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.Models.Documentation.Notes;
using TalleRex.Portal.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.WebPortal.Models.Filters.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.Portal.Code.DataTableData.Documentation.Notes
{
    public class NotesDataTable : PageControlDataTable
    {
        readonly DocumentationHelper _helper;

        public NotesDataTable()
        {
            _helper = new DocumentationHelper();
        }

        #region Notes

        public PageDataTableModel GetNotesPage(NotesFilter filter)
        {
            // The normalized size is written back into the filter, so the query and the returned
            // paging model use the same value.
            filter.PageSize = UserPageSize(filter.PageSize);
            int maximumRows = filter.PageSize.Value;
            int startRowIndex = filter.StartRowIndex;
            // A UserID of zero falls back to the logged-in user.
            var selectedUser = filter.UserID == 0 ? PanelSecurity.LoggedUserId : filter.UserID;

            // When a tag type is set and its id is anything other than 1, user id 0 is sent
            // instead of the selected user.
            if (filter.TagType != (int) TagType.NotSet &&
                filter.TagTypeId != 1)
            {
                selectedUser = 0;
            }

            var notes = _helper.GetNotesPaged(selectedUser, filter.FilterColumn, filter.Query, filter.SortColumnWay,
                maximumRows, startRowIndex, filter.GetUsersPeersFilter(),
                filter.GetLocationsFilter(), filter.GetDevicesFilter(),
                filter.TagType, filter.TagTypeId);

            // The count call takes no filter arguments; keep it right after GetNotesPaged on the
            // same helper instance.
            var notesCount = _helper.GetNotesPagedCount();

            // True only when the selected user is neither administrator nor reseller; it is
            // evaluated once and passed to every row.
            var isNotAdminAndReseller = (PanelSecurity.SelectedUser.Role != UserRole.Administrator &&
                                         PanelSecurity.SelectedUser.Role != UserRole.Reseller);

            var availableHours = DocumentationHelper.GetAvailableHours();

            var noteList = notes
                .Select(x => Map(x, filter, isNotAdminAndReseller, availableHours)).ToList();

            return new PageDataTableModel(
                new PageDataTabelPagingModel {TotalItems = notesCount, Page = filter.Page, PageSize = filter.PageSize.Value}, noteList);
        }

        #endregion

        private PageDataTableRowModel Map(Note note, NotesFilter filter, bool isNotAdminOrResseler,
            int availableHours)
        {
            var row = new PageDataTableRowModel();
            var rowModel = new DataTableRowNote(filter,note,isNotAdminOrResseler,filter.SpaceID,filter.OrgReturnUrl,filter.CancelUrl,availableHours,filter.SelectedIds);

            var cbModel = rowModel.GetCheckBox();
            var textCell = rowModel.GetTextCell(filter);
            var tagsCell = rowModel.GetTags();
            var createdDate = rowModel.GetCreatedDate();
            var updatedDate = rowModel.GetUpdatedDate();
            var isPrivateCell = rowModel.GetIsPrivate();
            var actions = rowModel.GetActions(filter);

            // The list order fixes the column order: checkbox, text, tags, created, updated,
            // private flag, actions.
            row.Cells = new List<PageDataTableCellModel>()
            {
              cbModel, textCell, tagsCell, createdDate, updatedDate, isPrivateCell, actions
            };
            
            return row;
        }
    }
}
