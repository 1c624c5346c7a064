using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The form in which the portal's DocumentationHelper pages notes: by one tag (its type and id), sent as the
    /// tag list of esNotes/GetNotesPaged.
    /// </summary>
    public partial class esNotes : ServiceProxy
    {
        public NotesPaged GetNotesPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId)
        {
            return GetNotesPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows,
                new[] { new TaggedItem { TagType = (TagType)tagType, TagTypeId = tagTypeId } });
        }
    }
}
