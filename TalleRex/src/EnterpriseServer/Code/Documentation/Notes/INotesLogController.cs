/*
 * Declares the note log contract: each entry records a user, a note id, a creation date and a
 * comment, and one note's entries are read back in filtered, sorted pages.
 */
using System;

using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Notes;

namespace TalleRex.EnterpriseServer.Code.Documentation.Notes
{
    public interface INotesLogController
    {
        void AddNoteLog(int userId, int noteId, DateTime createdDate, string comment);

        NotesLogPaged GetNotesLogPaged(int noteId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows );
    }
}
