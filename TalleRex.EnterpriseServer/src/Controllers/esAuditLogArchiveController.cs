/*
 * Exposes the archived audit log as POST actions, each forwarding its arguments to the injected
 * IAuditLogArchiveController and returning its result unchanged. Lookup and query actions declare
 * AuditLogArchive Read permission, and deletion declares Delete. The lookups return sources, tasks
 * per source, items per source and task, customers and organizations as DataSets, next to a paged
 * record query and a single-record fetch. SecurityContext is held only so deletion can pass the
 * caller's own id.
 */
using System;
using System.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Log;
using Base = TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.Controllers
{
    [Authorize]
    [Route("[controller]/[action]")]
    // ReSharper disable InconsistentNaming
    public class esAuditLogArchiveController : ControllerBase
    {
        /// <summary>
        /// Read only by DeleteAuditLogRecords, which takes the current user's id from it.
        /// </summary>
        private SecurityContext _securityContext;
        private IAuditLogArchiveController _auditLogArchiveController;

        public esAuditLogArchiveController(SecurityContext securityContext, IAuditLogArchiveController auditLogArchiveController)
        {
            _securityContext = securityContext;
            _auditLogArchiveController = auditLogArchiveController;
        }

        /// <summary>
        /// Seventeen values are passed by position in declared order, so reordering either list
        /// would mismatch same-typed neighbours such as startDate and endDate or the three severity
        /// flags without a compile error.
        /// </summary>
        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.AuditLogArchive, RoleAccessType.Read)]
        public DataSet GetAuditLogRecordsPaged(
            [UserId] int userId,
            [PackageId(true)] int packageId,
            int itemId,
            string itemName,
            DateTime startDate,
            DateTime endDate,
            string sourceName,
            string taskName,
            int customerId,
            int customerOrganizationId,
            string sortColumn,
            int startRow,
            int maximumRows,
            bool isInformation,
            bool isWarning,
            bool isError,
            bool withExecutionLog)
        {
            return _auditLogArchiveController.GetAuditLogRecordsPaged(
                userId, packageId, itemId, itemName, startDate, endDate,
                sourceName, taskName, customerId, customerOrganizationId, sortColumn, startRow, maximumRows,
                isInformation, isWarning, isError, withExecutionLog);
        }

        /// <summary>
        /// These lookups take no user id, while GetAuditLogCustomers and
        /// GetAuditLogCustomerOrganizations below take one marked with UserId.
        /// </summary>
        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.AuditLogArchive, RoleAccessType.Read)]
        public DataSet GetAuditLogSources()
        {
            return _auditLogArchiveController.GetAuditLogSources();
        }

        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.AuditLogArchive, RoleAccessType.Read)]
        public DataSet GetAuditLogTasksWithSource(string sourceName)
        {
            return _auditLogArchiveController.GetAuditLogTasksWithSource(sourceName);
        }

        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.AuditLogArchive, RoleAccessType.Read)]
        public DataSet GetAuditLogItems(string sourceName, string taskName)
        {
            return _auditLogArchiveController.GetAuditLogItems(sourceName, taskName);
        }

        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.AuditLogArchive, RoleAccessType.Read)]
        public DataSet GetAuditLogCustomers([UserId] int userId)
        {
            return _auditLogArchiveController.GetAuditLogCustomers(userId);
        }

        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.AuditLogArchive, RoleAccessType.Read)]
        public DataSet GetAuditLogCustomerOrganizations([UserId] int userId)
        {
            return _auditLogArchiveController.GetAuditLogCustomerOrganizations(userId);
        }

        /// <summary>
        /// The only action in this controller that names an extra check type,
        /// AuditLogArchiveAccessCheck; the record id here is a string, unlike the long id used for
        /// live log records.
        /// </summary>
        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.AuditLogArchive, RoleAccessType.Read, checkAccess: typeof(AuditLogArchiveAccessCheck))]
        public LogRecordArchive GetAuditLogRecord([AuditLogArchiveIdHelper] string recordId)
        {
            return _auditLogArchiveController.GetAuditLogRecord(recordId);
        }

        /// <summary>
        /// Declares Delete rather than Read permission, and takes a single severityId where the
        /// paged query takes three severity flags.
        /// </summary>
        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.AuditLogArchive, RoleAccessType.Delete)]
        public int DeleteAuditLogRecords([UserId] int userId, int itemId, string itemName, DateTime startDate,
            DateTime endDate, int severityId, string sourceName, string taskName)
        {
            // The caller's own id from the security context goes first and the request's userId
            // second; the final argument is fixed at 0, so callers cannot set it, and the returned
            // int is passed back as is.
            return _auditLogArchiveController.DeleteAuditLogRecords(_securityContext.User.UserId, userId, itemId, itemName, startDate, endDate, severityId, sourceName,
                taskName, 0);
        }
    }
}
