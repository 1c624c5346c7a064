/*
 * Appends comment entries to a note's log and reads them back a page at a time, with the same
 * string filter, sort and row-window parameters as the note listings.
 */
using System;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;

namespace TalleRex.EnterpriseServer.Code.Documentation.Notes;

public interface INotesLogController
{
    /// <summary>
    /// The entry's timestamp is supplied by the caller as createdDate.
    /// </summary>
    void AddNoteLog(int userId,
                    int noteId,
                    DateTime createdDate,
                    string comment);

    NotesLogPaged GetNotesLogPaged(int noteId,
                                   string filterColumn,
                                   string filterValue,
                                   string sortColumn,
                                   int startRow,
                                   int maximumRows);
}
