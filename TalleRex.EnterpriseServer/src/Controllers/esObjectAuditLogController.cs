/*
 * Serves audit log data through read-only HTTP POST actions that forward to the injected
 * IObjectAuditLogController. A caller can fetch one detailed entry by its long id, or fetch grid
 * rows for an object, either all at once or one page at a time. All three actions declare Read
 * access under access_problems.
 */
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.ObjectAuditLog;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// The route resolves to esObjectAuditLog/{MethodName}, and every action requires an
    /// authenticated caller.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esObjectAuditLogController : ControllerBase
    {
        /// <summary>
        /// This is the only dependency, and it is assigned once in the constructor.
        /// </summary>
        private readonly IObjectAuditLogController _objectAuditLogController;
        public esObjectAuditLogController(IObjectAuditLogController objectAuditLogController)
        {
            _objectAuditLogController = objectAuditLogController;
        }

        /// <summary>
        /// The entry id is a long, unlike the int ids used by the other controllers, and it is
        /// forwarded as is.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_problems, RoleAccessType.Read)]
        [AiExposed]
        public ObjectAuditLogDetailed GetObjectAuditLogDetailed(long id)
        {
            return _objectAuditLogController.GetObjectAuditLogDetailed(id);
        }

        /// <summary>
        /// Rows are chosen by an object type plus a string objectId, and itemId carries the
        /// OrgItemId marker. The full array comes back with no paging.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_problems, RoleAccessType.Read)]
        [AiExposed]
        public ObjectAuditLogGridRow[] GetObjectAuditLogGridRows(
            ObjectAuditLogObjectType objectType,
            string objectId,
            [OrgItemId]
            int itemId)
        {
            return _objectAuditLogController.GetObjectAuditLogGridRows(objectType, objectId, itemId);
        }

        /// <summary>
        /// This action uses the same selection as GetObjectAuditLogGridRows but wraps the result in
        /// PagedData. page and pageSize are forwarded without checks, so the implementation decides
        /// whether the first page is 0 or 1.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_problems, RoleAccessType.Read)]
        [AiExposed]
        public PagedData<ObjectAuditLogGridRow> GetObjectAuditLogGridRowsPaged(
            ObjectAuditLogObjectType objectType,
            string objectId,
            [OrgItemId]
            int itemId,
            int page,
            int pageSize)
        {
            return _objectAuditLogController.GetObjectAuditLogGridRowsPaged(objectType, objectId, itemId, page, pageSize);
        }
    }
}
