/*
 * Log entries recorded against a note, each with its author, time and comment text, plus a page
 * wrapper that holds an entry array and a count.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Documentation.Notes
{
    public class NotesLog
    {
        public long Id { get; set; }
        public int UserId { get; set; }
        public int NoteId { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Comment { get; set; }
        public string UserName { get; set; }
    }

    public class NotesLogPaged
    {
        public NotesLog[] Items { get; set; }
        public int Count { get; set; }
    }
}
