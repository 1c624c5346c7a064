/*
 * Declares the contract for writing and reading audit records about one object, named by object
 * type and string id. Log and LogAsync record an action with a message and, optionally, typed
 * content, and the readers return one detailed record by numeric id or grid rows for an object,
 * either all at once or as a page.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;

namespace TalleRex.EnterpriseServer.Code.ObjectAuditLog;

public interface IObjectAuditLogController
{
    TalleRex.EnterpriseServer.Base.ObjectAuditLog.ObjectAuditLogDetailed GetObjectAuditLogDetailed(long id);
    /// <summary>
    /// The earlier state goes in as a delegate rather than a value, and callers may leave it out
    /// because it defaults to null.
    /// </summary>
    void Log<T>(ObjectAuditLogObjectType objectType, string objectId, ObjectAuditLogActionType actionType, string message, T content, global::System.Func<T> prevContent = null);
    void Log(ObjectAuditLogObjectType objectType, string objectId, ObjectAuditLogActionType actionType, string message);
    global::System.Threading.Tasks.Task LogAsync<T>(ObjectAuditLogObjectType objectType, string objectId, ObjectAuditLogActionType actionType, string message, T content, global::System.Func<T> prevContent);
    /// <summary>
    /// The async overloads have no optional parameter: this one simply leaves out the earlier-state
    /// delegate.
    /// </summary>
    global::System.Threading.Tasks.Task LogAsync<T>(ObjectAuditLogObjectType objectType, string objectId, ObjectAuditLogActionType actionType, string message, T content);
    ObjectAuditLogGridRow[] GetObjectAuditLogGridRows(ObjectAuditLogObjectType objectType, string objectId, int itemId);
    PagedData<ObjectAuditLogGridRow> GetObjectAuditLogGridRowsPaged(ObjectAuditLogObjectType objectType, string objectId, int itemId, int page, int pageSize);
}
