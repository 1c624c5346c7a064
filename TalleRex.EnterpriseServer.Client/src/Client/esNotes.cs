/*
 * Client proxy for the notes service. Each operation posts its arguments to an "esNotes/..." route
 * built by EnviromentHelper.GetUri and comes in two forms, a blocking one and an Async one, which
 * send the same route and payload. The blocking forms wrap the same SendPostRequestAsync call in
 * AsyncHelpers.RunSync, so the calling thread waits until the response is back. Every method
 * checks IsSuccess first and throws whatever GetException builds, so callers only ever receive
 * Data from a successful response. The class declares no fields of its own, so calls share no
 * state here.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esNotes : ServiceProxy
    {
        #region Methods

        /// <summary>
        /// All eight arguments go into one anonymous object whose property names come from the
        /// parameter names, so renaming a parameter renames the field in the request body.
        /// fillUserAccess is always included and is sent as false when omitted. Nothing is checked
        /// on the client side, so null filters, a null tags array or a zero maximumRows reach the
        /// server as given.
        /// </summary>
        public NotesPaged GetNotesPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, TaggedItem[] tags, bool fillUserAccess = false)
        {
            // RunSync receives a lambda rather than a started task, so the request is issued
            // inside the helper. The same route string appears in GetNotesPagedAsync, and both
            // must be changed together.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<NotesPaged, object>(EnviromentHelper.GetUri("esNotes/GetNotesPaged"), new
            {
                userId,
                filterColumn,
                filterValue,
                sortColumn,
                startRow,
                maximumRows,
                tags,
                fillUserAccess
            }));

            // The method throws before Data is read, so a failed request never comes back to the
            // caller as a returned value.
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// This is the async twin of GetNotesPaged, with an identical route and payload. A failed
        /// response surfaces as an exception when the returned task is awaited.
        /// </summary>
        public async Task<NotesPaged> GetNotesPagedAsync(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, TaggedItem[] tags, bool fillUserAccess = false)
        {
            var response = await SendPostRequestAsync<NotesPaged, object>(EnviromentHelper.GetUri("esNotes/GetNotesPaged"), new
            {
                userId,
                filterColumn,
                filterValue,
                sortColumn,
                startRow,
                maximumRows,
                tags,
                fillUserAccess
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }


        /// <summary>
        /// Unlike the paged calls, the user id is posted as the bare request body rather than
        /// wrapped in an object, and the reply is read back as an int.
        /// </summary>
        public int GetActiveNotesCountByUserId(int userId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esNotes/GetActiveNotesCountByUserId"), userId));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<int> GetActiveNotesCountByUserIdAsync(int userId)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esNotes/GetActiveNotesCountByUserId"), userId);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Related notes are selected by a tag and a linked item instead of by a tag array. Here
        /// tagType and linkedItemType are plain ints, while UnlinkNoteFromItem takes the TagType
        /// and LinkedItemType enums, so callers moving between the two must cast.
        /// </summary>
        public NotesPaged GetRelatedNotesByTagsPaged(
        int userId,
        string filterColumn,
        string filterValue,
        string sortColumn,
        int startRow,
        int maximumRows,
        int tagType,
        int tagTypeId,
        int linkedItemId,
        int linkedItemType,
        bool fillUserAccess = false)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<NotesPaged, object>(EnviromentHelper.GetUri("esNotes/GetRelatedNotesByTagsPaged"), new
            {
                userId,
                filterColumn,
                filterValue,
                sortColumn,
                startRow,
                maximumRows,
                tagType,
                tagTypeId,
                linkedItemId,
                linkedItemType,
                fillUserAccess
            }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }


        public async Task<NotesPaged> GetRelatedNotesByTagsPagedAsync(
        int userId,
        string filterColumn,
        string filterValue,
        string sortColumn,
        int startRow,
        int maximumRows,
        int tagType,
        int tagTypeId,
        int linkedItemId,
        int linkedItemType,
        bool fillUserAccess = false)
        {
            var response = await SendPostRequestAsync<NotesPaged, object>(EnviromentHelper.GetUri("esNotes/GetRelatedNotesByTagsPaged"), new
            {
                userId,
                filterColumn,
                filterValue,
                sortColumn,
                startRow,
                maximumRows,
                tagType,
                tagTypeId,
                linkedItemId,
                linkedItemType,
                fillUserAccess
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// The AddNoteRequest object itself is posted as the body, and the int the server returns
        /// is passed back unchanged. A null request is forwarded without a check.
        /// </summary>
        public int AddNote(AddNoteRequest request)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esNotes/AddNote"), request));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<int> AddNoteAsync(AddNoteRequest request)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esNotes/AddNote"), request);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// This uses the non-generic SendPostRequestAsync, so nothing is read back. Success shows
        /// only as the absence of an exception, and the id travels as the bare body.
        /// </summary>
        public void DeleteNote(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esNotes/DeleteNote"), id));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        public async Task DeleteNoteAsync(int id)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esNotes/DeleteNote"), id);

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// The enum-typed arguments are placed in the payload as enum properties, so their form on
        /// the wire is decided by the serializer rather than by this method.
        /// </summary>
        public void UnlinkNoteFromItem(int noteId, int linkedItemId, TagType itemTagType, LinkedItemType itemLinkedType)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esNotes/UnlinkNoteFromItem"), new
            {
                noteId,
                linkedItemId,
                itemTagType,
                itemLinkedType
            }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        public async Task UnlinkNoteFromItemAsync(int noteId, int linkedItemId, TagType itemTagType, LinkedItemType itemLinkedType)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esNotes/UnlinkNoteFromItem"), new
            {
                noteId,
                linkedItemId,
                itemTagType,
                itemLinkedType
            });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// The id is posted as the bare body, and the reply is deserialized into a Note.
        /// </summary>
        public Note GetNoteById(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Note, object>(EnviromentHelper.GetUri("esNotes/GetNoteById"), id));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<Note> GetNoteByIdAsync(int id)
        {
            var response = await SendPostRequestAsync<Note, object>(EnviromentHelper.GetUri("esNotes/GetNoteById"), id);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// The note text, the whole selectedTags array and updatedBy all travel in one request.
        /// useInAIDecisionMaking is always posted, so leaving the argument out still sends an
        /// explicit false.
        /// </summary>
        public void UpdateNoteWithTags(
        int noteId,
        string note,
        bool isPrivate,
        TagItemModel[] selectedTags,
        int updatedBy,
        bool useInAIDecisionMaking = false)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esNotes/UpdateNoteWithTags"), new
            {
                noteId,
                note,
                isPrivate,
                selectedTags,
                updatedBy,
                useInAIDecisionMaking
            }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        public async Task UpdateNoteWithTagsAsync(
        int noteId,
        string note,
        bool isPrivate,
        TagItemModel[] selectedTags,
        int updatedBy,
        bool useInAIDecisionMaking = false)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esNotes/UpdateNoteWithTags"), new
            {
                noteId,
                note,
                isPrivate,
                selectedTags,
                updatedBy,
                useInAIDecisionMaking
            });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// A single required flag is sent alongside the whole ids array, so one call covers several
        /// notes. A null or empty array is forwarded without a check.
        /// </summary>
        public void SetRequiresAuthorization(int[] ids, bool required)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esNotes/SetRequiresAuthorization"), new
            {
                ids,
                required
            }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        public async Task SetRequiresAuthorizationAsync(int[] ids, bool required)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esNotes/SetRequiresAuthorization"), new
            {
                ids,
                required
            });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        #endregion
    }
}
