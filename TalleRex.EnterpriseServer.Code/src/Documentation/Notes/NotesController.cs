/*
 * Manages notes for a user: paged lists and single reads come from data-provider readers, while
 * creation and the authorization-flag check go through Entity Framework contexts from the factory.
 * Most methods open a named task on the task manager, record their parameters, and on failure pass
 * the exception to WriteError and rethrow what it returns. The signed-in user on the shared
 * security context drives what a read shows: for peers, WithholdPrivateNoteText clears the text of
 * private notes on both the list and the single-note paths. Updates read the note first, write the
 * new text, then replace all of its tags and add a log entry. Tag links are stored both on the
 * note and, for passwords and documents, on the other item, so unlinking may delete two rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using TalleRex.Base.Extensions;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Documentation.Access;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Documentation.Notes
{
    public class NotesController: INotesController
    {
        /// <summary>
        /// Format for the creation log comment: {0} takes the new note id and {1} a summary of
        /// text, privacy and tag names.
        /// </summary>
        private const string NOTE_CREATED = "Note created (id = {0} data = {1})";
        /// <summary>
        /// Same shape as NOTE_CREATED, used by UpdateNoteWithTags after tags are replaced.
        /// </summary>
        private const string NOTE_UPDATED = "Note updated (id = {0} data = {1})";

        /// <summary>
        /// Runs the reader-based and command-based note queries; _contextFactory below is used for
        /// the Entity Framework paths.
        /// </summary>
        private readonly IDataProvider _dataProvider;
        /// <summary>
        /// The Defer-wrapped dependencies are reached through Value only at the point of use in
        /// each method.
        /// </summary>
        private readonly Defer<INotesLogController> _notesLogController;
        private readonly Defer<IPasswordsLogController> _passwordsLogController;
        /// <summary>
        /// Holds the signed-in user, whose id is passed as the actor to queries and whose IsPeer
        /// flag decides whether private text is withheld.
        /// </summary>
        private readonly SecurityContext _securityContext;
        private readonly Defer<ITaggedItemsController> _taggedItemsController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly IDbContextFactory _contextFactory;
        private readonly Defer<IAccessItemsController> _accessItemsController;

        public NotesController(SecurityContext securityContext, ITaskManager taskManager,
            Defer<ITaggedItemsController> taggedItemsController,
            Defer<INotesLogController> notesLogController, IDataProvider dataProvider, Defer<IUserController> userController, IDbContextFactory contextFactory, Defer<IPasswordsLogController> passwordsLogController, Defer<IAccessItemsController> accessItemsController)
        {
            _accessItemsController = accessItemsController;
            _securityContext = securityContext;
            _taskManager = taskManager;
            _taggedItemsController = taggedItemsController;
            _notesLogController = notesLogController;
            _passwordsLogController = passwordsLogController;
            _dataProvider = dataProvider;
            _userController = userController;
            _contextFactory = contextFactory;
        }
        
        /// <summary>
        /// Returns one page of a user's notes plus the total count; tags narrow the result inside
        /// the data provider's query.
        /// </summary>
        public NotesPaged GetNotesPaged(int userId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, TaggedItem[] tags, bool fillUserAccess = false)
        {
            using (_taskManager.StartTask("Notes", "GET_NOTES_PAGED"))
            {
                _taskManager.WriteParameter("USER_ID", userId);

                try
                {
                    var notesCount = new NotesPaged();
                    // The signed-in user's id goes in as the actor, next to the owner userId whose
                    // notes are listed.
                    using (var reader = _dataProvider.GetNotesPaged(_securityContext.User.UserId, userId, filterColumn,
                        filterValue, sortColumn, startRow, maximumRows, tags))
                    {
                        // The reader holds two result sets: first a single row whose column 0 is
                        // the total count, then the note rows for the page.
                        reader.Read();
                        notesCount.Count = (int)reader[0];
                        reader.NextResult();
                        // NextResult above must run before this mapping, or the count row would be
                        // read as notes.
                        notesCount.Items = ObjectUtils.CreateListFromDataReader<Note>(reader).ToArray();

                        if (fillUserAccess)
                        {
                            // Fills Access on every item in one call, using userId as the owner of
                            // all of them.
                            _securityContext.FillUserAccessStatus(userId, notesCount.Items, LinkedItemType.Note);
                        }

                        // Passing fillUserAccess tells the withholding step whether Access is
                        // already set, so it does not query access a second time.
                        WithholdPrivateNoteText(notesCount.Items, fillUserAccess);

                        return notesCount;
                    }
                }
                catch (Exception ex)
                {
                    // WriteError returns the exception to throw, so the caller receives that
                    // object rather than the original.
                    var result = _taskManager.WriteError(ex);
                    throw result;
                }
            }
        }

        /// <summary>
        /// Peers must not see note text for <see cref="Note.IsPrivate"/> notes unless <b>View Unlocked</b> applies
        /// (<see cref="SecurityContext.FillUserAccessStatus{T}"/>). Clears <see cref="Note.NoteText"/> otherwise (list and open paths).
        /// </summary>
        private void WithholdPrivateNoteText(Note[] notes, bool accessAlreadyFilled)
        {
            // Non-peers always see full text, and an empty or null list needs no work.
            if (!_securityContext.User.IsPeer || notes == null || notes.Length == 0)
            {
                return;
            }

            if (!accessAlreadyFilled)
            {
                // FillUserAccessStatus takes one owner id per call, so notes are grouped by owner
                // first; notes owned by users 5, 5 and 7 give two calls, one with two notes and
                // one with one.
                foreach (var g in notes.GroupBy(n => n.UserId))
                {
                    _securityContext.FillUserAccessStatus(g.Key, g.ToArray(), LinkedItemType.Note);
                }
            }

            // Only a private note whose Access is ViewAndChange keeps its text; every other
            // private note has NoteText set to null, while non-private notes are left as they are.
            foreach (var n in notes.Where(n =>
                         n.IsPrivate && n.Access != AccessStatus.ViewAndChange))
            {
                n.NoteText = null;
            }
        }

        /// <summary>
        /// Counts every Notes row whose UserId matches, with no task logging and no access check.
        /// </summary>
        public async Task<int> GetActiveNotesCountByUserId(int userId)
        {
            await using var dbContext = _contextFactory.Create();
            return await dbContext.Notes.Where(x => x.UserId == userId).CountAsync();
        }

        /// <summary>
        /// Works like GetNotesPaged, but the rows are notes related to one linked item through its
        /// tags, chosen by tagType, tagTypeId, linkedItemId and linkedItemType.
        /// </summary>
        public NotesPaged GetRelatedNotesByTagsPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId, int linkedItemId, int linkedItemType, bool fillUserAccess = false)
        {
            using (_taskManager.StartTask("Notes", "GET_RELATED_NOTES_BY_TAGS"))
            {
                _taskManager.WriteParameter("USER_ID", userId);

                try
                {
                    var notesCount = new NotesPaged();
                    using (var reader = _dataProvider.GetRelatedNotesByTagsPaged(_securityContext.User.UserId, userId, filterColumn,
                        filterValue, sortColumn, startRow, maximumRows, tagType, tagTypeId, linkedItemId, linkedItemType))
                    {
                        // Same two-result-set layout as GetNotesPaged: a count row first, then the
                        // note rows.
                        reader.Read();
                        notesCount.Count = (int)reader[0];
                        reader.NextResult();
                        notesCount.Items = ObjectUtils.CreateListFromDataReader<Note>(reader).ToArray();

                        if (fillUserAccess)
                        {
                            _securityContext.FillUserAccessStatus(userId, notesCount.Items, LinkedItemType.Note);
                        }

                        WithholdPrivateNoteText(notesCount.Items, fillUserAccess);

                        return notesCount;
                    }
                }
                catch (Exception ex)
                {
                    var result = _taskManager.WriteError(ex);
                    throw result;
                }
            }
        }

        /// <summary>
        /// Creates a note with its log entry, tag links and optional access items in one database
        /// transaction, and returns the new note id.
        /// </summary>
        public async Task<int> AddNote(AddNoteRequest request)
        {
            // Tags are normalized before the task starts, so the logged TAG_TYPES parameter, the
            // log comment and the stored links all use the same deduplicated list.
            var normalizedTags = TagItemModelNormalizer.NormalizeDistinct(request.Tags);
            using (_taskManager.StartTask("Notes", "ADD_NOTE"))
            {
                _taskManager.WriteParameter("USER_ID", request.UserId);
                _taskManager.WriteParameter("NOTE", request.Note);
                _taskManager.WriteParameter("IS_PRIVASTE", request.IsPrivate);
                // Each tag is written as "Id:TagTypeInt", for example "12:3,40:5".
                _taskManager.WriteParameter("TAG_TYPES", string.Join(",", normalizedTags.Select(tt => $"{tt.Id}:{tt.TagTypeInt}")));
                _taskManager.WriteParameter("CREATED_BY", request.CreatedBy);
                _taskManager.WriteParameter("UPDATED_BY", request.UpdatedBy);

                try
                {
                    await using var dbContext = _contextFactory.Create();
                    // The note, its log, tags and access items either commit together or are
                    // rolled back together in the inner catch.
                    await using var transaction = await dbContext.Database.BeginTransactionAsync();
                    try
                    {
                        var entity = new NotesEntity
                        {
                            UserId = request.UserId,
                            Note = request.Note,
                            IsPrivate = request.IsPrivate,
                            CreatedDate = request.CreatedDate,
                            UpdatedDate = request.UpdatedDate,
                            CreatedBy = request.CreatedBy,
                            UpdatedBy = request.UpdatedBy,
                            UseInAIDecisionMaking = request.UseInAIDecisionMaking
                        };

                        await dbContext.Notes.AddAsync(entity);
                        // This first save assigns entity.ID, which the log comment, the tagged
                        // items and the access items below all need.
                        await dbContext.SaveChangesAsync();
                        // Added through the note's NotesLog navigation, so the second
                        // SaveChangesAsync writes it; the log is attributed to CreatedBy, not to
                        // the note owner.
                        entity.NotesLog.Add(new NotesLogEntity
                        {
                            UserId = request.CreatedBy,
                            CreatedDate = request.CreatedDate,
                            Comment = string.Format(NOTE_CREATED, entity.ID,
                                $"Text: {DocumentationLogEntries.NoteText(request.Note)}, Is Private: {request.IsPrivate}, Tag Types: {string.Join(", ", normalizedTags.Select(t => t.Text.Truncate(200)))}")
                        });

                        // The tag type comes from TagType when it is set, otherwise from a
                        // positive TagTypeInt; a tag with TagType NotSet and TagTypeInt 3 becomes
                        // (TagType)3, and a tag that stays NotSet or has Id 0 or below is dropped.
                        var taggedItems = normalizedTags.Select(tag => new
                            {
                                tag,
                                resolvedTagType = tag.TagType > TagType.NotSet
                                    ? tag.TagType
                                    : tag.TagTypeInt > 0
                                        ? (TagType)tag.TagTypeInt
                                        : TagType.NotSet
                            })
                            .Where(x => x.tag.Id > 0 && x.resolvedTagType > TagType.NotSet)
                            .Select(x => new TaggedItemsEntity
                            {
                                LinkedItemId = entity.ID,
                                UserId = request.UserId,
                                LinkedItemType = (int)LinkedItemType.Note,
                                TagType = (int)x.resolvedTagType,
                                TagTypeId = x.tag.Id,
                                TagTypeName = x.tag.Text,
                                CreatedDate = request.CreatedDate
                            })
                            .ToList();
                        // ValidateTagWrite expects a deferred factory, so the existing factory is
                        // wrapped here.
                        var contextDefer = new Defer<IDbContextFactory>(() => _contextFactory);
                        // Every tag is validated before any tagged row is added; if a check
                        // throws, the inner catch rolls back and the note saved above is undone
                        // too.
                        foreach (var itemEntity in taggedItems)
                        {
                            DocumentationAccessHelper.ValidateTagWrite(contextDefer, itemEntity.UserId,
                                (TagType)itemEntity.TagType, itemEntity.TagTypeId, LinkedItemType.Note, itemEntity.LinkedItemId);
                        }

                        await dbContext.TaggedItems.AddRangeAsync(taggedItems);

                        // Add access items if provided
                        if (request.AccessItems != null && request.AccessItems.Length > 0)
                        {
                            // Each requested access item is copied field by field, bound to this
                            // note's id and linked type.
                            await dbContext.AccessItems.AddRangeAsync(request.AccessItems.Select(item => new AccessItemsEntity
                            {
                                LinkedItemType = (int)LinkedItemType.Note,
                                LinkedItemId = entity.ID,
                                AccessUserId = item.AccessUserId,
                                SettedAccessAvailable = item.SettedAccessAvailable,
                                ViewAvaialbleHours = item.ViewAvaialbleHours,
                                CreatedDate = item.CreatedDate,
                                UpdatedDate = item.UpdatedDate,
                                UpdatedBy = item.UpdatedBy,
                                AccessStatus = (int)item.AccessStatus
                            }));
                        }

                        // The second save writes the log entry, tag links and access items, and
                        // the commit then makes the note visible with all of them.
                        await dbContext.SaveChangesAsync();
                        await transaction.CommitAsync();

                        // The id is copied into a local before the loop, so the logging lambdas
                        // capture a plain value.
                        var noteId = entity.ID;
                        // Password logs are written only after the commit, so a logging failure
                        // cannot undo the note; this filter matches the TagType as given, not the
                        // type resolved above.
                        foreach (var passwordTag in normalizedTags.Where(t =>
                                     t.TagType == TagType.Password && t.Id > 0))
                        {
                            DocumentationLogEntries.TryLog(_taskManager, () =>
                                _passwordsLogController.Value.AddPasswordLog(request.CreatedBy, passwordTag.Id,
                                    request.CreatedDate, DocumentationLogEntries.NoteCreatedAndLinked(noteId,
                                        request.Note, request.IsPrivate)));
                        }

                        return noteId;
                    }
                    catch (Exception)
                    {
                        // Rolls back both saves, then rethrows so the outer catch can pass the
                        // error to WriteError.
                        await transaction.RollbackAsync();
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Deletes one note through the data provider after reading it first.
        /// </summary>
        public void DeleteNote(int id)
        {
            using (_taskManager.StartTask("Notes", "DELETE_NOTE"))
            {
                _taskManager.WriteParameter("NOTE_ID", id);

                try
                {
                    // GetNoteById uses First() on the query rows, so an id with no rows throws
                    // there, before any delete runs.
                    var note = GetNoteById(id);
                    if (note == null)
                    {
                        throw new ArgumentException($"Note with id '{id}' was not found.", nameof(id));
                    }

                    _dataProvider.DeleteNote(id);
                }
                catch (Exception ex)
                {
                    var result = _taskManager.WriteError(ex);
                    throw result;
                }
            }
        }

        /// <summary>
        /// Password and document links are stored in both directions, so both rows are removed.
        /// Plain tags (Client, Machine, Software, Generic) need LinkedItemType.NotSet and have only
        /// the note-side row. Any other pairing throws before anything is touched.
        /// </summary>
        public void UnlinkNoteFromItem(int noteId, int itemId, TagType itemTagType, LinkedItemType itemLinkedType)
        {
            using (_taskManager.StartTask("Notes", "UNLINK_NOTE"))
            {
                _taskManager.WriteParameter("NOTE_ID", noteId);

                try
                {
                    // The Password/Password and Document/Documents pairs are the two-way links
                    // handled in the summary above.
                    var isPasswordNoteLink = (itemLinkedType == LinkedItemType.Password &&
                                              itemTagType == TagType.Password) ||
                                             (itemLinkedType == LinkedItemType.Document &&
                                              itemTagType == TagType.Documents);
                    var isNormalTagLink = itemLinkedType == LinkedItemType.NotSet &&
                                          (itemTagType == TagType.Client || itemTagType == TagType.Machine ||
                                           itemTagType == TagType.Software || itemTagType == TagType.Generic);

                    if (!isPasswordNoteLink && !isNormalTagLink)
                    {
                        throw new ArgumentException(
                            $"Cannot unlink a note from {itemTagType} / {itemLinkedType}.");
                    }

                    // Access to the note is always checked, and access to the other item only for
                    // two-way links; both checks run before any row is deleted.
                    DocumentationAccessHelper.EnsureAccess(_securityContext, LinkedItemType.Note, noteId);
                    if (isPasswordNoteLink)
                    {
                        DocumentationAccessHelper.EnsureAccess(_securityContext, itemLinkedType, itemId);
                    }

                    // Removes the note-side row, where the other item is the tag on the note, and
                    // returns the removed tag's name, or null when nothing matched.
                    var removedNoteTagName = _dataProvider.DeleteTaggedItems(itemTagType, itemId, LinkedItemType.Note, noteId);

                    string? removedPasswordTagName = null;
                    if (isPasswordNoteLink)
                    {
                        // Removes the reverse row, where the note is a Note tag on the password or
                        // document.
                        removedPasswordTagName =
                            _dataProvider.DeleteTaggedItems(TagType.Note, noteId, itemLinkedType, itemId);
                    }

                    // A log entry is written only if at least one row was removed; when only the
                    // reverse row existed, the logged name is an empty string.
                    if (removedNoteTagName != null || removedPasswordTagName != null)
                    {
                        DocumentationLogEntries.TryLog(_taskManager, () =>
                        {
                            _taggedItemsController.Value.LogTagRemoved(itemTagType, itemId, removedNoteTagName ?? string.Empty,
                                LinkedItemType.Note, noteId);
                        });
                    }
                }
                catch (Exception ex)
                {
                    var result = _taskManager.WriteError(ex);
                    throw result;
                }
            }
        }

        /// <summary>
        /// Reads a note as the signed-in user and then applies private-text withholding.
        /// </summary>
        public Note GetNoteById(int id)
        {
            var note = GetNoteByIdAndActorId(id, _securityContext.User.UserId);

            // Only the open path of the signed-in user withholds: a read on behalf of the owner
            // (the access request letter) keeps the text.
            WithholdPrivateNoteText(new[] { note }, false);

            return note;
        }

        /// <summary>
        /// Reads one note with its tags, using actorId instead of the signed-in user for the
        /// provider's query.
        /// </summary>
        public Note GetNoteByIdAndActorId(int id, int actorId)
        {
            using (_taskManager.StartTask("Notes", "GET_NOTE_BY_ID"))
            {
                _taskManager.WriteParameter("NOTE_ID", id);
                try
                {
                    // The provider returns one row per tag, and each row repeats the note's own
                    // columns.
                    var notesTags = ObjectUtils.CreateListFromDataReader<NoteTag>(_dataProvider.GetNoteById(actorId, id))
                        .ToArray();
                    // The note fields come from the first row; First() throws when the query
                    // returns no rows, and WriteError then handles that exception.
                    var firstNote = notesTags.First();
                    var createdByUsername = _userController.Value.GetUserInternally (firstNote.CreatedBy)?.UserName ?? string.Empty;
                    // When the creator and the last updater are the same user, the name is looked
                    // up once and reused.
                    var updatedByUsername = firstNote.CreatedBy != firstNote.UpdatedBy
                        ? _userController.Value.GetUserInternally(firstNote.UpdatedBy)?.UserName ?? string.Empty
                        : createdByUsername;

                    var note = new Note()
                    {
                        Id = firstNote.Id ?? default,
                        CreatedDate = firstNote.CreatedDate,
                        UpdatedDate = firstNote.UpdatedDate,
                        IsPrivate = firstNote.IsPrivate ?? default,
                        UserId = firstNote.UserId ?? default,
                        NoteText = firstNote.Note,
                        UserName = firstNote.UserName,
                        CreatedBy = firstNote.CreatedBy,
                        CreatedByUsername = createdByUsername,
                        UpdatedBy = firstNote.UpdatedBy,
                        UpdatedByUsername = updatedByUsername,
                        UseInAIDecisionMaking = firstNote.UseInAIDecisionMaking,
                        TagItemModels = new List<TaggedItem>(),
                    };

                    // Every row, the first one included, adds one TaggedItem; a missing TagTypeInt
                    // maps to TagType -1 and a missing TagItemTypeInt to LinkedItemType 0.
                    foreach (var nt in notesTags)
                    {
                        note.TagItemModels.Add(new TaggedItem()
                        {
                            Id = nt.TaggedItemId ?? default,
                            TagType = (TagType)(nt.TagTypeInt ?? -1),
                            UserId = nt.UserId ?? default,
                            LinkedItemType = (LinkedItemType)(nt.TagItemTypeInt ?? 0),
                            CreatedDate = nt.CreatedDate,
                            LinkedItemId = nt.TagItemId ?? default,
                            TagTypeId = nt.TagTypeId ?? default,
                            TagTypeName = nt.TagTypeName,
                        });
                    }

                    return note;
                }
                catch (Exception ex)
                {
                    var result = _taskManager.WriteError(ex);
                    throw result;
                }
            }
        }

        /// <summary>
        /// Writes the note's fields through the data provider, then renames the tags that point at
        /// this note.
        /// </summary>
        private void UpdateNote(int noteId, string note, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate, int updatedBy, bool useInAIDecisionMaking)
        {
            using (_taskManager.StartTask("Notes", "UPDATE_NOTE"))
            {
                _taskManager.WriteParameter("NOTE_ID", noteId);
                _taskManager.WriteParameter("USER_ID", userId);
                _taskManager.WriteParameter("NOTE", note);
                _taskManager.WriteParameter("IS_PRIVASTE", isPrivate);
                _taskManager.WriteParameter("UPDATED_BY", updatedBy);

                try
                {
                    _dataProvider.UpdateNote(noteId, note, isPrivate, userId, createdDate, updatedDate, updatedBy, useInAIDecisionMaking);
                    // Password items that carry this note as a Note tag get the new note text as
                    // their tag name, so those links show the updated text.
                    _taggedItemsController.Value.UpdateTaggedItemsNameByTagTypeAndTagTypeId(TagType.Note, noteId, LinkedItemType.Password, note);
                }
                catch (Exception ex)
                {
                    var result = _taskManager.WriteError(ex);
                    throw result;
                }
            }
        }

        /// <summary>
        /// Replaces a note's text, privacy, AI flag and full tag set, then adds one update log
        /// entry.
        /// </summary>
        public void UpdateNoteWithTags(int noteId, string note, bool isPrivate, TagItemModel[] selectedTags, int updatedBy, bool useInAIDecisionMaking)
        {
            var normalizedSelectedTags = TagItemModelNormalizer.NormalizeDistinct(selectedTags);

            using var _ = _taskManager.StartTask("Notes", "UPDATE_NOTE_WITH_TAGS");
            _taskManager.WriteParameter("NOTE_ID", noteId);
            _taskManager.WriteParameter("NOTE", note);
            _taskManager.WriteParameter("IS_PRIVASTE", isPrivate);

            try
            {
                // The note is read first to get its owner id and creation date, which are kept
                // unchanged in the update.
                var noteToUpdate = GetNoteById(noteId);
                if (noteToUpdate == null)
                    throw new ObjectNotFoundException($"Note with id = {noteId} not found.");

                // One timestamp is used for the update date, the new tag rows and the log entry,
                // so all of them match.
                var now = DateTime.UtcNow;
                // The text is HTML-decoded before it is stored, while the log comment below uses
                // the text as it was passed in.
                UpdateNote(noteToUpdate.Id, HttpUtility.HtmlDecode(note), isPrivate, noteToUpdate.UserId, noteToUpdate.CreatedDate, now, updatedBy, useInAIDecisionMaking);

                // Every existing tag on the note is deleted and the normalized selection is added
                // back, so a tag missing from selectedTags is removed.
                _taggedItemsController.Value.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(noteToUpdate.Id, (int)LinkedItemType.Note);

                foreach (var selectedTag in normalizedSelectedTags)
                {
                    // Tags are owned by the note's owner, not by the user making the update.
                    _taggedItemsController.Value.AddTaggedItem(noteToUpdate.UserId, (int)selectedTag.TagType,
                        selectedTag.Id,
                        (int)LinkedItemType.Note, noteId, now, selectedTag.Text);
                }

                var noteLogComment =
                    $"Text: {DocumentationLogEntries.NoteText(note)}, Is Private: {isPrivate}, Tag Types: {string.Join(", ", normalizedSelectedTags.Select(t => t.Text.Truncate(200)))}";
                _notesLogController.Value.AddNoteLog(updatedBy, noteId, now, string.Format(NOTE_UPDATED, noteId, noteLogComment));
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Sets the requires-authorization flag on the listed notes and logs a change entry for
        /// each note whose IsPrivate value differs from the requested flag.
        /// </summary>
        public void SetRequiresAuthorization(List<int> ids, bool required)
        {
            ArgumentNullException.ThrowIfNull(ids, nameof(ids));

            using (_taskManager.StartTask("Notes", "SET_REQUIRES_AUTHORIZATION"))
            {
                _taskManager.WriteParameter("NOTE_IDS", string.Join(",", ids));
                _taskManager.WriteParameter("REQUIRES_AUTHORIZATION", required);

                // Access is checked for each distinct id before anything changes, so one failing
                // id stops the whole call.
                foreach (var noteId in ids.Distinct())
                {
                    DocumentationAccessHelper.EnsureAccessToExistingItem(_securityContext, LinkedItemType.Note, noteId);
                }

                var changedIds = new List<int>();

                // When a peer closes notes, the notes that change are collected first and
                // KeepAccessForPeerWhoClosed runs for them before the flag is set.
                if (required && _securityContext.User.IsPeer)
                {
                    changedIds = CollectChangedNoteIds();
                    _accessItemsController.Value.KeepAccessForPeerWhoClosed(LinkedItemType.Note, changedIds);
                }
                else
                {
                    // In the other cases the ids are collected through TryLog like the log writes,
                    // since they only feed the log entries below.
                    DocumentationLogEntries.TryLog(_taskManager, () => changedIds = CollectChangedNoteIds());
                }

                // The changed ids must be collected before this call; after it, no note would
                // still differ from the requested flag.
                _dataProvider.SetNotesRequiresAuthorization(ids, required);

                // One log entry per note that actually changed; a note whose flag already matched
                // gets no entry.
                foreach (var id in changedIds)
                {
                    DocumentationLogEntries.TryLog(_taskManager, () =>
                        _notesLogController.Value.AddNoteLog(_securityContext.User.UserId, id, DateTime.UtcNow,
                            DocumentationLogEntries.RequiresAuthorizationChanged(required)));
                }

                return;

                // Compares IsPrivate with the requested flag; for example, with required true,
                // notes 4 and 9 where only 9 has IsPrivate false give [9].
                List<int> CollectChangedNoteIds()
                {
                    using var dbContext = _contextFactory.Create();
                    return dbContext.Notes.Where(n =>
                            ids.Contains(n.ID) && n.IsPrivate != required)
                        .Select(n => n.ID)
                        .ToList();
                }
            }
        }

        /// <summary>
        /// Deletes every note owned by userId, one at a time through the data provider.
        /// </summary>
        public void DeleteAllUserNotes(int userId)
        {
            using (_taskManager.StartTask("Notes", "DELETE_ALL_NOTES_FOR_USER"))
            {
                _taskManager.WriteParameter("USER_ID", userId);

                try
                {
                    using (var dbContext = _contextFactory.Create())
                    {
                        // The ids are read into a list first, so the deletes do not run while the
                        // query is still being enumerated.
                        var noteIds = dbContext.Notes.Where(x => x.UserId == userId).Select(x => x.ID).ToList();
                        foreach (var id in noteIds)
                        {
                            _dataProvider.DeleteNote(id);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is recorded through WriteError but, unlike the other methods, is
                    // not rethrown, so the caller gets no exception.
                    _taskManager.WriteError(ex);
                }
            }
        }
    }
}
