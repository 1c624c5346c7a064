/*
 * Manages notes and their tag links through a data provider. Every public method except
 * SetRequiresAuthorization runs inside a task: the task is started, its parameters are recorded,
 * errors are passed through the task manager's WriteError and rethrown, and CompleteTask runs in
 * finally. Reads return a paged list or a single note built from joined rows, and writes insert,
 * update or delete the note row. Creating a note, and updating one with tags, also write a history
 * entry through the notes log controller. The tag-aware update reads the note, updates it,
 * replaces its tag links, then logs, in that order.
 */
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Notes;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Tags;
using TalleRex.CoreEnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.Documentation.TaggedItems;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace TalleRex.EnterpriseServer.Code.Documentation.Notes
{
    public class NotesController : INotesController
    {
        /// <summary>
        /// Dependencies are held as Lazy values, so each service is resolved on the first .Value
        /// access. A method that never reaches a given call leaves that service unresolved.
        /// </summary>
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<ITaggedItemsController> _taggedItemsController;
        private readonly Lazy<INotesLogController> _notesLogController;
        private readonly Lazy<IDataProvider> _dataProvider;
        /// <summary>
        /// Log message formats: {0} takes the note id and {1} the text built from the note, its
        /// privacy flag and its tag names. For example, id 7 gives "Note created (id = 7 data =
        /// Text: Hi, Is Private: False, Tag Types: A, B)".
        /// </summary>
        private const string NOTE_CREATED = "Note created (id = {0} data = {1})";
        private const string NOTE_UPDATED = "Note updated (id = {0} data = {1})";

        public NotesController(Lazy<ITaskManager> taskManager, Lazy<ITaggedItemsController> taggedItemsController, Lazy<INotesLogController> notesLogController, Lazy<IDataProvider> dataProvider)
        {
            _taskManager = taskManager;
            _taggedItemsController = taggedItemsController;
            _notesLogController = notesLogController;
            _dataProvider = dataProvider;
        }

        /// <summary>
        /// Get paged Notes
        /// </summary>
        /// <param name="userId">Inner user id</param>
        /// <param name="filterColumn">Filter column</param>
        /// <param name="filterValue">Filter value</param>
        /// <param name="sortColumn">Sort column</param>
        /// <param name="startRow">Start row</param>
        /// <param name="maximumRows">Maximum rows</param>
        /// <returns>Paged list of notes</returns>
        public NotesPaged GetNotesPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId)
        {
            // Expects the provider's reader to return two result sets: first a single row whose
            // column 0 is the total match count, then the page of note rows. The count is read
            // separately from the items, so it can be larger than Items.Length.
            _taskManager.Value.StartTask("Notes", "GET_NOTES_PAGED");
            _taskManager.Value.WriteParameter("USER_ID", userId);
            try
            {
                NotesPaged results = new NotesPaged();
                using (var reader = _dataProvider.Value.GetNotesPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows, tagType, tagTypeId))
                {
                    // If the first result set has no row, reader[0] throws, and that error goes
                    // through WriteError.
                    reader.Read();
                    results.Count = (int)reader[0];

                    // NextResult moves to the page rows before mapping; without it the mapper
                    // would keep reading the count result set.
                    reader.NextResult();
                    results.Items = ObjectUtils.CreateListFromDataReader<Note>(reader).ToArray();

                    // Returning inside the using disposes the reader first; the finally then
                    // completes the task.
                    return results;
                }
            }
            catch (Exception ex)
            {
                // WriteError returns the exception that is thrown, so the caller gets whatever it
                // produces, and the finally still completes the task.
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Add note
        /// </summary>
        /// <param name="note">Note text</param>
        /// <param name="isPrivate">Is private</param>
        /// <param name="userId">Inner user id</param>
        /// <param name="createdDate">Created date</param>
        /// <param name="updatedDate">Updated date</param>
        /// <returns>Inserted note id</returns>
        public int AddNote(string note, bool isPrivate, int userId, TagItemModel[] tagTypes,
            LinkedItemType linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy)
        {
            // Tag ids are recorded as a comma-separated list, so tags with ids 3 and 5 are
            // recorded as "3,5". The log entry is attributed to createdBy and uses createdDate as
            // its time.
            _taskManager.Value.StartTask("Notes", "ADD_NOTE");
            _taskManager.Value.WriteParameter("USER_ID", userId);
            _taskManager.Value.WriteParameter("NOTE", note);
            _taskManager.Value.WriteParameter("IS_PRIVASTE", isPrivate);
            _taskManager.Value.WriteParameter("TAG_TYPES",
                string.Join(",", tagTypes.ToList().Select(tt => tt.Id)));
            _taskManager.Value.WriteParameter("TAG_ITEM_TYPE", linkedItemType);
            _taskManager.Value.WriteParameter("CREATED_BY", createdBy);
            _taskManager.Value.WriteParameter("UPDATED_BY", updatedBy);
            try
            {       
                // All tags go to the provider in a single call as one XML string, not one call per
                // tag.
                string serializedTags = XmlHelper.Serialize(tagTypes);
                using (var reader = _dataProvider.Value.AddNote(
                    note, isPrivate, userId, serializedTags,
                    (int) linkedItemType, createdDate, updatedDate, createdBy, updatedBy))
                {
                    // The insert's reader returns the new note id in column 0 of its first row.
                    reader.Read();
                    int id = (int) reader[0];

                    // The log text uses tag names joined with ", ", while the task parameter above
                    // uses ids. An empty tag array leaves the Tag Types part empty.
                    string commentValue = string.Format("Text: {0}, Is Private: {1}, Tag Types: {2}",
                        note, isPrivate,
                        string.Join(", ", tagTypes.Select(t => t.Text)));
                    // The log is written after the insert, so if this call throws, the note row
                    // already exists and the caller still receives the error.
                    _notesLogController.Value.AddNoteLog(createdBy, id, createdDate,
                        string.Format(NOTE_CREATED, id, commentValue));
                    return id;
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Delete note
        /// </summary>
        /// <param name="id">Note id</param>
        public void DeleteNote(int id)
        {
            // Passes the id straight to the provider, with no lookup first and no note log entry.
            _taskManager.Value.StartTask("Notes", "DELETE_NOTE");
            _taskManager.Value.WriteParameter("NOTE_ID", id);
            try
            {       
                _dataProvider.Value.DeleteNote(id);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }
        /// <summary>
        /// Get note by id
        /// </summary>
        /// <param name="id">Note id</param>
        /// <returns>Note</returns>
        public Note GetNoteById(int id)
        {
            // The provider returns one row per tag link, and each row repeats the note's own
            // columns, so the note fields come from the first row. With no rows, First throws
            // InvalidOperationException, which goes through WriteError.
            _taskManager.Value.StartTask("Notes", "GET_NOTE_BY_ID");
            _taskManager.Value.WriteParameter("NOTE_ID", id);
            try
            {
                NoteTag[] noteTagList = ObjectUtils.CreateListFromDataReader<NoteTag>(_dataProvider.Value.GetNoteById(id)).ToArray();
                NoteTag noteTag = noteTagList.First();
                var note = new Note
                {
                    Id = (int) noteTag.Id,
                    CreatedDate = noteTag.CreatedDate,
                    UpdatedDate = noteTag.UpdatedDate,
                    IsPrivate = (bool)noteTag.IsPrivate,
                    UserId = (int)noteTag.UserId,
                    NoteText = noteTag.Note,
                    UserName = noteTag.UserName,
                    CreatedBy = noteTag.CreatedBy,
                    UpdatedBy = noteTag.UpdatedBy,
                    TagItemModels = new List<TaggedItem>()
                };
                // Each row becomes one tag link; a row with no tag columns (an untagged note) is
                // skipped.
                foreach (var item in noteTagList)
                {
                    if (item.TaggedItemId == null)
                    {
                        continue;
                    }
                    note.TagItemModels.Add(
                        new TaggedItem
                        {
                            Id = (int)item.TaggedItemId,
                            TagType = item.TagTypeInt == null ? TagType.NotSet : (TagType)item.TagTypeInt.Value,
                            UserId = (int)item.UserId,
                            LinkedItemType = item.TagItemTypeInt == null ? LinkedItemType.Note : (LinkedItemType)item.TagItemTypeInt.Value,
                            CreatedDate = item.CreatedDate,
                            LinkedItemId = (int)item.TagItemId,
                            TagTypeId = (int)item.TagTypeId,
                            TagTypeName = item.TagTypeName
                        }
                    );
                }
                return note;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Update note
        /// </summary>
        /// <param name="noteId">Note id</param>
        /// <param name="note">Note text</param>
        /// <param name="isPrivate">Is private</param>
        /// <param name="userId">Inner user id</param>
        public void UpdateNote(int noteId, string note, bool isPrivate, int userId, DateTime createdDate,
            DateTime updatedDate, int updatedBy)
        {
            // Updates only the note row in one provider call; tag links and the note log are left
            // untouched, and createdDate is written back as given.
            _taskManager.Value.StartTask("Notes", "UPDATE_NOTE");
            _taskManager.Value.WriteParameter("NOTE_ID", noteId);
            _taskManager.Value.WriteParameter("USER_ID", userId);
            _taskManager.Value.WriteParameter("NOTE", note);
            _taskManager.Value.WriteParameter("IS_PRIVASTE", isPrivate);
            _taskManager.Value.WriteParameter("UPDATED_BY", updatedBy);
            try
            {
                _dataProvider.Value.UpdateNote(noteId, note, isPrivate, userId, createdDate, updatedDate, updatedBy);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Update note with its tags
        /// </summary>
        /// <param name="noteId">Inner Id of updated note</param>
        /// <param name="note">New note's text</param>
        /// <param name="isPrivate">New note's status of private</param>
        /// <param name="selectedTags">Selected tags that was linked with note</param>
        /// <param name="updatedBy">UserId which run update operation</param>
        public void UpdateNoteWithTags(int noteId, string note, bool isPrivate, TagItemModel[] selectedTags, int updatedBy)
        {
            // GetNoteById and UpdateNote each open and complete their own tasks while this one is
            // open, so their records nest inside this task.
            _taskManager.Value.StartTask("Notes", "UPDATE_NOTE_WITH_TAGS");
            _taskManager.Value.WriteParameter("NOTE_ID", noteId);
            _taskManager.Value.WriteParameter("NOTE", note);
            _taskManager.Value.WriteParameter("IS_PRIVASTE", isPrivate);
            try
            {           
                // The current note supplies its id, owner and created date, which UpdateNote needs
                // and this method's parameters don't provide.
                var existingNote = GetNoteById(noteId);
                if (existingNote == null)
                {
                    throw new ObjectNotFoundException(string.Format("Note with id = {0} not found.", noteId));
                }
                // One timestamp serves as the update time, the date of every new tag link and the
                // log date, so all three match exactly.
                DateTime utcDateTime = DateTime.UtcNow;
                // HTML entities are decoded before storing, so "a &amp; b" is saved as "a & b",
                // while the log text below keeps the note as received.
                UpdateNote(existingNote.Id, HttpUtility.HtmlDecode(note), isPrivate, existingNote.UserId,
                            existingNote.CreatedDate, utcDateTime, updatedBy);
                // Existing links are deleted before the selected ones are added, so the result
                // fully replaces the old set, and an empty selectedTags leaves the note untagged.
                // Each step is a separate call, so a failure partway through leaves the earlier
                // steps done.
                _taggedItemsController.Value.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(existingNote.Id, (int)LinkedItemType.Note);
                foreach (var tag in selectedTags)
                {
                    // New links are owned by the note's user, not by updatedBy.
                    _taggedItemsController.Value.AddTaggedItem(existingNote.UserId, (int)tag.TagType, tag.Id,
                                (int)LinkedItemType.Note, noteId, utcDateTime, tag.Text);
                }
                string commentValue = string.Format("Text: {0}, Is Private: {1}, Tag Types: {2}",
                    note, isPrivate, string.Join(", ", selectedTags.Select(t => t.Text)));
                // The log entry passes the update time.
                _notesLogController.Value.AddNoteLog(updatedBy, noteId, utcDateTime,
                    string.Format(NOTE_UPDATED, noteId, commentValue));
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }


        /// <summary>
        /// Runs outside the task manager: no task is opened, and provider exceptions reach the
        /// caller without passing through WriteError.
        /// </summary>
        public void SetRequiresAuthorization(List<int> ids, bool required)
        {
            _dataProvider.Value.SetNotesRequiresAuthorization(ids, required);
        }

    }
}
