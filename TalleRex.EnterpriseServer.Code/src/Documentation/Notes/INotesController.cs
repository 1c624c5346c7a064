/*
 * Declares note operations: paged listing by tags or by a linked item, adding, updating with tags,
 * unlinking, deleting, and authorization flags. Paging works as a row window of startRow and
 * maximumRows, with one filterColumn/filterValue pair and one sortColumn, all passed as strings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Documentation.Notes;

public interface INotesController
{
    /// <summary>
    /// The tags array narrows the result to notes carrying those tagged items. fillUserAccess
    /// defaults to false.
    /// </summary>
    NotesPaged GetNotesPaged(int userId,
                             string filterColumn,
                             string filterValue,
                             string sortColumn,
                             int startRow,
                             int maximumRows,
                             TaggedItem[] tags,
                             bool fillUserAccess = false);

    Task<int> GetActiveNotesCountByUserId(int userId);

    /// <summary>
    /// Related notes are selected by a tag type and id plus a linked item id and type. All four are
    /// passed here as plain ints, unlike the enum types used by UnlinkNoteFromItem.
    /// </summary>
    NotesPaged GetRelatedNotesByTagsPaged(int userId,
                                          string filterColumn,
                                          string filterValue,
                                          string sortColumn,
                                          int startRow,
                                          int maximumRows,
                                          int tagType,
                                          int tagTypeId,
                                          int linkedItemId,
                                          int linkedItemType,
                                          bool fillUserAccess = false);

    /// <summary>
    /// This takes a single request object and returns an int once the Task completes.
    /// </summary>
    Task<int> AddNote(AddNoteRequest request);

    void DeleteNote(int id);
    void UnlinkNoteFromItem(int noteId, int itemId, TagType itemTagType, LinkedItemType itemLinkedType);
    Note GetNoteById(int id);
    /// <summary>
    /// This is the same lookup as GetNoteById, but it also carries the id of the acting user.
    /// </summary>
    Note GetNoteByIdAndActorId(int id, int actorId);

    /// <summary>
    /// The note text, privacy flag, full tag selection and AI-use flag are all passed together,
    /// along with the updating user.
    /// </summary>
    void UpdateNoteWithTags(int noteId,
                                       string note,
                                       bool isPrivate,
                                       TagItemModel[] selectedTags,
                                       int updatedBy,
                                       bool useInAIDecisionMaking);
    /// <summary>
    /// One call sets the same flag on every id in the list.
    /// </summary>
    void SetRequiresAuthorization(List<int> ids, bool required);
    void DeleteAllUserNotes(int userId);
}
