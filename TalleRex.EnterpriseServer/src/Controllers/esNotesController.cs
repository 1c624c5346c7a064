/*
 * Exposes note operations as HTTP POST actions. Each action passes its arguments unchanged to the
 * injected INotesController and returns that controller's result. Every action carries an Access
 * attribute that names the access_comments permission with a Read, Manage or Delete access type.
 * Delete and unlink also name an extra check type. The class keeps no state beyond the injected
 * dependency, so its actions can be called in any order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Documentation.Notes;
using TalleRex.Base.MvcWebApi.Attributes;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Every action requires an authenticated caller. The route template maps each public method to
    /// "esNotes/{MethodName}", because ASP.NET Core drops the Controller suffix when it fills the
    /// [controller] token.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esNotesController : ControllerBase
    {
        /// <summary>
        /// This is the only collaborator, and it does the actual work. It is assigned once in the
        /// constructor and never reassigned.
        /// </summary>
        private readonly INotesController _notesController;

        /// <summary>
        /// The ASP.NET Core activator creates the controller per request and supplies the
        /// implementation from dependency injection.
        /// </summary>
        public esNotesController(INotesController notesController)
        {
            _notesController = notesController;
        }

        /// <summary>
        /// Returns notes paginated with filtering and sorting
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_comments, RoleAccessType.Read)]
        [AiExposed]
        public NotesPaged GetNotesPaged(
            [UserId] int userId,
            string filterColumn,
            string filterValue,
            string sortColumn,
            int startRow,
            int maximumRows,
            TaggedItem[] tags,
            bool fillUserAccess = false)
        {
            // Paging, filtering and sorting values pass straight through without checks, so the
            // implementation decides details such as whether startRow is zero-based.
            // fillUserAccess binds to false when the client omits it.
            return _notesController.GetNotesPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows, tags, fillUserAccess);
        }

        /// <summary>
        /// This action returns the integer the implementation gives for the user's active notes.
        /// Awaiting lets the request thread go back to the pool while the count is computed.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_comments, RoleAccessType.Read)]
        [AiExposed]
        public async Task<int> GetActiveNotesCountByUserId([UserId] int userId)
        {
            return await _notesController.GetActiveNotesCountByUserId(userId);
        }

        /// <summary>
        /// Returns related notes by tags paginated
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_comments, RoleAccessType.Read)]
        [AiExposed]
        public NotesPaged GetRelatedNotesByTagsPaged(
            [UserId] int userId,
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
            // Unlike GetNotesPaged, this action selects notes by a tag type and tag type id plus a
            // linked item id and linked item type, instead of by a TaggedItem array. The four ints
            // are forwarded in exactly that order.
            return _notesController.GetRelatedNotesByTagsPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows, tagType, tagTypeId, linkedItemId, linkedItemType, fillUserAccess);
        }

        /// <summary>
        /// Add note with linked items, tags and editors
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_comments, RoleAccessType.Manage)]
        public async Task<int> AddNote([UserId] AddNoteRequest request)
        {
            // This action needs Manage access rather than Read. The whole request object carries
            // the UserId marker and is forwarded as one argument, and the int returned comes from
            // the implementation unchanged.
            return await _notesController.AddNote(request);
        }

        /// <summary>
        /// Delete note
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_comments, RoleAccessType.Delete, typeof(NoteDeleteAccessCheck))]
        public void DeleteNote([DocIdHelper] int id)
        {
            // Besides the Delete access type, the attribute names NoteDeleteAccessCheck. The id
            // carries the DocIdHelper marker, and nothing is returned to the client.
            _notesController.DeleteNote(id);
        }

        /// <summary>
        /// Unlink note from item
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_comments, RoleAccessType.Manage, typeof(NoteUnlinkAccessCheck))]
        public void UnlinkNoteFromItem([DocIdHelper] int noteId, [LinkedItemIdHelper] int linkedItemId,
            TagType itemTagType, [LinkedItemTypeHelper] LinkedItemType itemLinkedType)
        {
            // This action needs Manage access, not Delete, together with NoteUnlinkAccessCheck.
            // Three of the four arguments carry helper markers, while itemTagType is bound
            // plainly.
            _notesController.UnlinkNoteFromItem(noteId, linkedItemId, itemTagType, itemLinkedType);
        }

        /// <summary>
        /// Get note by ID
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_comments, RoleAccessType.Read)]
        [AiExposed]
        public Note GetNoteById(int id)
        {
            // The id has no marker attribute, so it is forwarded exactly as received. The
            // implementation decides what comes back for an unknown id.
            return _notesController.GetNoteById(id);
        }

        /// <summary>
        /// Update note with tags
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_comments, RoleAccessType.Manage)]
        public void UpdateNoteWithTags(int noteId, string note, bool isPrivate, TagItemModel[] selectedTags, int updatedBy, bool useInAIDecisionMaking = false)
        {
            // updatedBy is an ordinary argument with no UserId marker, so its value comes from the
            // client. useInAIDecisionMaking binds to false when omitted.
            _notesController.UpdateNoteWithTags(noteId, note, isPrivate, selectedTags, updatedBy, useInAIDecisionMaking);
        }

        /// <summary>
        /// Sets the requires_authorization flag for the given object IDs.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_comments, RoleAccessType.Manage)]
        public void SetRequiresAuthorization(List<int> ids, bool required)
        {
            // One flag value is applied to every id in the list in a single forwarded call. An
            // empty list is passed on unchanged.
            _notesController.SetRequiresAuthorization(ids, required);
        }
    }
}
