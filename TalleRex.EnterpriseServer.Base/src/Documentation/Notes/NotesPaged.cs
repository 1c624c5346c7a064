/*
 * A page of notes plus a separate Count value.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Notes;

public class NotesPaged
{
    public Note[] Items { get; set; }
    public int Count { get; set; }
}
