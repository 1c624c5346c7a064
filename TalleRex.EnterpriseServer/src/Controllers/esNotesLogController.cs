/*
 * Exposes the change log of a single note as one paged HTTP POST action that forwards to the
 * injected INotesLogController. Access needs Read on access_comments_log plus the
 * NoteViewAccessCheck type.
 */
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;
using TalleRex.EnterpriseServer.Code.Documentation.Notes;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// For authenticated callers the route resolves to esNotesLog/GetNotesLogPaged.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esNotesLogController : ControllerBase
    {
        /// <summary>
        /// This is the only dependency, and it is assigned once in the constructor.
        /// </summary>
        private readonly INotesLogController _notesLogController;

        public esNotesLogController(INotesLogController notesLogController)
        {
            _notesLogController = notesLogController;
        }

        /// <summary>
        /// Returns notes log paginated with filtering and sorting
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_comments_log, RoleAccessType.Read, typeof(NoteViewAccessCheck))]
        [AiExposed]
        public NotesLogPaged GetNotesLogPaged(
            [DocIdHelper] int noteId,
            string filterColumn,
            string filterValue,
            string sortColumn,
            int startRow,
            int maximumRows)
        {
            // noteId carries DocIdHelper, the same marker esNotesController puts on note ids.
            // Paging, filter and sort values are passed through unchanged.
            return _notesLogController.GetNotesLogPaged(noteId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }
    }
}
