/*
 * One page of notes in Items, with a Count kept alongside.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Documentation.Notes
{
    public class NotesPaged
    {
        public Note[] Items { get; set; }

        public int Count { get; set; }
    }
}
