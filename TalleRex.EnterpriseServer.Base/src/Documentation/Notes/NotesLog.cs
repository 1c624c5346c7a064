/*
 * One log entry for a note: the acting user, the time, a comment and the user's name.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Documentation.Notes;

public class NotesLog
{
    public long Id { get; set; }
    public int UserId { get; set; }
    public int NoteId { get; set; }
    public DateTime CreatedDate { get; set; }
    public string Comment { get; set; }

    public string UserName { get; set; }
}
