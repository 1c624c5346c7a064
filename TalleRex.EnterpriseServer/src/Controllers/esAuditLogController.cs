/*
 * Exposes the live audit log over POST. Two write actions record an entry through ITaskManager by
 * opening a task with StartTask, writing inside it and disposing it when the block exits. The
 * remaining read, export and delete actions forward their arguments to IAuditLogController and
 * return its result unchanged. Reads declare Logs Read, writes Logs Write and deletes Logs Delete,
 * and the full wipe also limits account types to ServiceProvider.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Data;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Controllers
{
    [Authorize]
    [Route("[controller]/[action]")]
    public class esAuditLogController : ControllerBase
    {
        /// <summary>
        /// Used only by WriteInfo and WriteWarning; every other action goes through
        /// _auditLogController.
        /// </summary>
        private ITaskManager _taskManager;
        private IAuditLogController _auditLogController;

        public esAuditLogController(ITaskManager taskManager, IAuditLogController auditLogController)
        {
            _taskManager = taskManager;
            _auditLogController = auditLogController;
        }


        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.Logs, RoleAccessType.Write)]
        public void WriteInfo(string source, string taskName, string itemName, string parameters)
        {
            // StartTask opens a task for the source, task name and item name; the using block
            // disposes what it returns when the block ends, even if a write inside throws.
            using (_taskManager.StartTask(source, taskName, itemName))
            {
                // Only the parameters are written, under the fixed name "Parameters"; no warning
                // text is added, unlike WriteWarning.
                _taskManager.WriteParameter("Parameters", parameters);
            }
        }

        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.Logs, RoleAccessType.Write)]
        public void WriteWarning(string source, string taskName, string itemName, string warningText, string parameters)
        {
            using (_taskManager.StartTask(source, taskName, itemName))
            {
                // Parameters are written before the warning text, and both writes happen while the
                // task from StartTask is still open.
                _taskManager.WriteParameter("Parameters", parameters);
                _taskManager.WriteWarning(warningText);
            }
        }

        /// <summary>
        /// The filter object carries both the UserId and PackageId(true) attributes and is passed
        /// whole, so its paging and filter fields are read downstream; the result is a typed
        /// AuditLogRecordsPaged, not the DataSet the archive controller returns.
        /// </summary>
        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.Logs, RoleAccessType.Read)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposedAttribute("Live audit log — Returns a paged list of TalleRex audit log records, optionally filtered by source, task, item and date range. Use this to search the history of operations performed in TalleRex, for example to tell whether a change was made by our own automation or by someone else.")]
        public AuditLogRecordsPaged GetAuditLogRecordsPaged(
            [UserId]
            [PackageId(true)]
            AuditLogTablePagedFilter filter)
        {
            return _auditLogController.GetAuditLogRecordsPaged(filter);
        }

        /// <summary>
        /// Takes the same filter type and attributes as GetAuditLogRecordsPaged but returns the
        /// bytes of an xlsx workbook, so the response is file content rather than records.
        /// </summary>
        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.Logs, RoleAccessType.Read)]
        public byte[] GenerateAuditLogXlsx(
            [UserId]
            [PackageId(true)]
            AuditLogTablePagedFilter filter)
        {
            return _auditLogController.GenerateAuditLogXlsx(filter);
        }

        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.Logs, RoleAccessType.Read)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposedAttribute("Live audit log — Returns the list of distinct audit log source names (the major subsystems that emit events, e.g. system, package, exchange). Use this first to discover which sources can then be filtered on when searching audit log records.")]
        public DataSet GetAuditLogSources()
        {
            return _auditLogController.GetAuditLogSources();
        }

        /// <summary>
        /// Unlike its neighbours, this AiExposedAttribute has no description text; it returns tasks
        /// for one source, while GetAuditLogTasksWithSource takes the same argument and also
        /// returns source names.
        /// </summary>
        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.Logs, RoleAccessType.Read)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposedAttribute]
        public DataSet GetAuditLogTasks(string sourceName)
        {
            return _auditLogController.GetAuditLogTasks(sourceName);
        }

        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.Logs, RoleAccessType.Read)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposedAttribute("Live audit log — Returns task names together with their source names for the given source. Mostly used by UIs that show a flat task list.")]
        public DataSet GetAuditLogTasksWithSource(string sourceName)
        {
            return _auditLogController.GetAuditLogTasksWithSource(sourceName);
        }

        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.Logs, RoleAccessType.Read)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposedAttribute("Live audit log — Returns the list of distinct item names recorded under a given audit log source/task pair (the third level of the source -> task -> item hierarchy).")]
        public DataSet GetAuditLogItems(string sourceName, string taskName)
        {
            return _auditLogController.GetAuditLogItems(sourceName, taskName);
        }

        /// <summary>
        /// Both customer lookups take a UserId-marked id, while the source, task and item lookups
        /// above take none.
        /// </summary>
        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.Logs, RoleAccessType.Read)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposedAttribute("Live audit log — Returns customer (reseller/end-user) accounts that have audit log entries owned by the given userId.")]
        public DataSet GetAuditLogCustomers([UserId] int userId)
        {
            return _auditLogController.GetAuditLogCustomers(userId);
        }

        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.Logs, RoleAccessType.Read)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposedAttribute("Live audit log — Returns hosted organizations under a customer that appear in the audit log for the given userId.")]
        public DataSet GetAuditLogCustomerOrganizations([UserId] int userId)
        {
            return _auditLogController.GetAuditLogCustomerOrganizations(userId);
        }

        /// <summary>
        /// The only action in this controller that names an extra check type, AuditLogAccessCheck;
        /// logId is a long, unlike the string id of archived records.
        /// </summary>
        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.Logs, RoleAccessType.Read, checkAccess: typeof(AuditLogAccessCheck))]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposedAttribute("Live audit log — Returns the full LogRecord for a single audit log entry by its numeric id (use the LogID values obtained from GetAuditLogRecordsPaged).")]
        public LogRecord GetAuditLogRecord([AuditLogIdHelper] long logId)
        {
            return _auditLogController.GetAuditLogRecord(logId);
        }

        /// <summary>
        /// The AuditLogClearFilter carries only the UserId attribute, not PackageId, unlike the
        /// per-user count and delete below.
        /// </summary>
        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.Logs, RoleAccessType.Delete)]
        public int DeleteAuditLogRecords([UserId] AuditLogClearFilter filter)
        {
            return _auditLogController.DeleteAuditLogRecords(filter);
        }

        /// <summary>
        /// Read counterpart of DeleteAuditLogRecordsForUser with the same filter type and
        /// attributes, so the number of matching records can be fetched with Read permission alone.
        /// </summary>
        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.Logs, RoleAccessType.Read)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposedAttribute]
        public int CountAuditLogRecordsForUser([UserId] [PackageId(true)] AuditLogUserClearFilter filter)
        {
            return _auditLogController.CountAuditLogRecordsForUser(filter);
        }

        /// <summary>
        /// Declares Delete permission, but its filter and attributes match
        /// CountAuditLogRecordsForUser, so both act on the same selection of records.
        /// </summary>
        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.Logs, RoleAccessType.Delete)]
        public int DeleteAuditLogRecordsForUser([UserId] [PackageId(true)] AuditLogUserClearFilter filter)
        {
            return _auditLogController.DeleteAuditLogRecordsForUser(filter);
        }

        /// <summary>
        /// Takes no arguments, and alone among these actions adds AccountTypes = ServiceProvider to
        /// its Delete permission.
        /// </summary>
        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.Logs, RoleAccessType.Delete,
            AccountTypes = TalleRex.Base.Access.PeerPermContext.ServiceProvider)]
        public int DeleteAuditLogRecordsComplete()
        {
            // Whatever int the controller returns is passed back as the response.
            return _auditLogController.DeleteAuditLogRecordsComplete();
        }
    }
}
