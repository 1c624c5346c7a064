/*
 * A page of note log entries plus a separate Count.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Notes;

public class NotesLogPaged
{
    public NotesLog[] Items { get; set; }
    public int Count { get; set; }
}
