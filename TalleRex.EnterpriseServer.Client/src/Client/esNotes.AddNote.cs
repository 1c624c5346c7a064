using System;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The form in which the portal's note screens add a note: its fields one by one, sent as esNotes/AddNote's request.
    /// </summary>
    public partial class esNotes : ServiceProxy
    {
        public int AddNote(string note, bool isPrivate, int userId, TagItemModel[] tags, LinkedItemType linkedItemType,
            DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy)
        {
            return AddNote(new AddNoteRequest
            {
                Note = note,
                IsPrivate = isPrivate,
                UserId = userId,
                Tags = tags,
                CreatedDate = createdDate,
                UpdatedDate = updatedDate,
                CreatedBy = createdBy,
                UpdatedBy = updatedBy
            });
        }
    }
}
