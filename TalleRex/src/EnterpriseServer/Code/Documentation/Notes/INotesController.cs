/*
 * Declares the notes contract. Notes are listed in pages filtered by column and value, sorted,
 * windowed by startRow and maximumRows, and scoped by a tag type and tag type id. Single notes can
 * be created, read, updated and deleted. A bulk call sets the requires-authorization flag over a
 * list of ids.
 */
using System;
using System.Collections.Generic;

using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Notes;
using TalleRex.CoreEnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Code.Documentation.Notes
{
    public interface INotesController
    {
        NotesPaged GetNotesPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId);

        int AddNote(string note, bool isPrivate, int userId, TagItemModel[] tagTypes, LinkedItemType linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy);
        void DeleteNote(int id);
        Note GetNoteById(int id);

        void UpdateNote(int noteId, string note, bool isPrivate, int userId, DateTime createdDate,
            DateTime updatedDate, int updatedBy);

        /// <summary>
        /// Unlike UpdateNote, it takes the selected tags and no userId or dates.
        /// </summary>
        void UpdateNoteWithTags(int noteId, string note, bool isPrivate, TagItemModel[] selectedTags,
            int updatedBy);
        void SetRequiresAuthorization(List<int> ids, bool required);
    }
}
