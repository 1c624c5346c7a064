/*
 * Writes audit entries through the task manager and passes audit log queries and deletes on to the
 * static AuditLog class, adding the injected data provider and, where needed, the security
 * context. Every write follows the same order: StartTask, WriteParameter, an optional
 * WriteWarning, then CompleteTask. The read methods pass their filters through unchanged, so
 * filtering, paging and sorting all happen inside AuditLog.
 */
using System;
using System.Data;
using TalleRex.EnterpriseServer;

namespace TalleRex.CoreEnterpriseServer.Code.WebDavControllers
{
    public class AuditLogController : IAuditLogController
    {
        private readonly ITaskManager _taskManager;
        private readonly SecurityContext _securityContext;
        private readonly IDataProvider _dataProvider;

        public AuditLogController(ITaskManager taskManager, SecurityContext securityContext, IDataProvider dataProvider)
        {
            _taskManager = taskManager;
            _securityContext = securityContext;
            _dataProvider = dataProvider;
        }

        /// <summary>
        /// Records an informational entry. A task is opened, the caller's parameters string is
        /// attached under the fixed name "Parameters", and the task is completed. The task has to
        /// be started before any parameter is written.
        /// </summary>
        public void WriteInfo(string source, string taskName, string itemName, string parameters)
        {
            _taskManager.StartTask(source, taskName, itemName);
            _taskManager.WriteParameter("Parameters", parameters);
            _taskManager.CompleteTask();
        }

        /// <summary>
        /// Uses the same sequence as WriteInfo, with the warning text written after the parameters
        /// and before the task is completed.
        /// </summary>
        public void WriteWarning(string source, string taskName, string itemName, string warningText, string parameters)
        {
            _taskManager.StartTask(source, taskName, itemName);
            _taskManager.WriteParameter("Parameters", parameters);
            _taskManager.WriteWarning(warningText);
            _taskManager.CompleteTask();
        }

        /// <summary>
        /// All filters, the paging window (startRow, maximumRows) and the severity flags go to
        /// AuditLog unchanged, together with the data provider and the security context.
        /// </summary>
        public DataSet GetAuditLogRecordsPaged(int userId, int packageId, int itemId, string itemName, DateTime startDate, DateTime endDate,
            string sourceName, string taskName, int customerID, int customerOrganizationID, string sortColumn, int startRow, int maximumRows, bool isInformation,
            bool isWarning, bool isError, bool withExecutionLog)
        {
            return AuditLog.GetAuditLogRecordsPaged(userId, packageId, itemId, itemName, startDate, endDate,
                sourceName, taskName, customerID, customerOrganizationID, sortColumn, startRow, maximumRows, isInformation,
                isWarning, isError, withExecutionLog, _dataProvider, _securityContext);
        }

        public DataSet GetAuditLogSources()
        {
            return AuditLog.GetAuditLogSources(_dataProvider);
        }

        public DataSet GetAuditLogTasks(string sourceName)
        {
            return AuditLog.GetAuditLogTasks(sourceName, _dataProvider);
        }

        public DataSet GetAuditLogCustomers(int userID)
        {
            return AuditLog.GetAuditLogCustomers(userID, _dataProvider);
        }

        public DataSet GetAuditLogCustomerOrganizations(int userID)
        {
            return AuditLog.GetAuditLogCustomerOrganizations(userID, _dataProvider);
        }

        public LogRecord GetAuditLogRecord(string recordId)
        {
            return AuditLog.GetAuditLogRecord(recordId, _dataProvider);
        }

        public int DeleteAuditLogRecords(int userId, int itemId, string itemName, DateTime startDate, DateTime endDate, int severityId, string sourceName, string taskName)
        {
            // The acting user's id comes from the security context and is separate from the userId
            // filter. The last argument is always 0.
            return AuditLog.DeleteAuditLogRecords(_dataProvider, _securityContext.User.UserId, userId, itemId, itemName, startDate, endDate, severityId, sourceName, taskName, 0);
        }

        public int DeleteAuditLogRecordsComplete()
        {
            // CheckAccount for DeleteILogs runs first, and its result is handed to AuditLog, which
            // decides what to do with it.
            return AuditLog.DeleteAuditLogRecordsComplete(_dataProvider, _securityContext.CheckAccount(DemandAccount.DeleteILogs));
        }
    }
}
