/*
 * Exposes the audit log. Two write methods record an entry by starting a TaskManager task, writing
 * the parameters (and a warning), then completing the task. The remaining methods forward queries
 * and deletions to AuditLog. Through MethodAccess on "AuditLog", peers need Read for the queries
 * and ManageWrite for writing and deleting.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.ComponentModel;
using System.Data;
using TalleRex.EnterpriseServer;
using Microsoft.Web.Services3;
using Microsoft.Web.Services3.Messaging;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;

namespace TalleRex.EnterpriseServer.WebServices
{
    /// <summary>
    /// Summary description for esAuditLog
    /// </summary>
    [Policy("ServerPolicy")]
    [System.Web.Services.WebService(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
	[System.Web.Services.WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
	[System.ServiceModel.ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
	[ToolboxItem(false)]
    public class esAuditLog : System.Web.Services.WebService
    {
        /// <summary>
        /// The task must be started before anything is written to it and completed last. The whole
        /// parameters string is stored under the single name "Parameters".
        /// </summary>
        [WebMethod, OperationContract, WebGet, MethodAccess("AuditLog", RoleAccessType.ManageWrite)]
        public void WriteInfo(string source, string taskName, string itemName, string parameters)
        {
            TaskManager.StartTask(source, taskName, itemName);
            TaskManager.WriteParameter("Parameters", parameters);
            TaskManager.CompleteTask();
        }

        [WebMethod, OperationContract, WebGet, MethodAccess("AuditLog", RoleAccessType.ManageWrite)]
        public void WriteWarning(string source, string taskName, string itemName, string warningText, string parameters)
        {
            // The warning text is written into the same task after the parameters, so both end up
            // in one record.
            TaskManager.StartTask(source, taskName, itemName);
            TaskManager.WriteParameter("Parameters", parameters);
            TaskManager.WriteWarning(warningText);
            TaskManager.CompleteTask();
        }

        /// <summary>
        /// The rows come back in pages through startRow and maximumRows, ordered by sortColumn. The
        /// three severity flags choose which levels are included. All filters are forwarded
        /// unchanged.
        /// </summary>
        [WebMethod, OperationContract, WebGet, MethodAccess("AuditLog", RoleAccessType.Read)]
		public DataSet GetAuditLogRecordsPaged(int userId, int packageId, int itemId, string itemName, DateTime startDate, DateTime endDate,
			string sourceName, string taskName, int customerID, int customerOrganizationID, string sortColumn, int startRow, int maximumRows,
            bool isInformation, bool isWarning, bool isError, bool withExecutionLog)
		{
            return AuditLog.GetAuditLogRecordsPaged(userId, packageId, itemId, itemName, startDate, endDate, sourceName, taskName, customerID, customerOrganizationID, sortColumn, startRow, maximumRows, isInformation, isWarning, isError, withExecutionLog);
		}

        [WebMethod, OperationContract, WebGet, MethodAccess("AuditLog", RoleAccessType.Read)]
        public DataSet GetAuditLogSources()
        {
            return AuditLog.GetAuditLogSources();
        }

        /// <summary>
        /// The tasks returned are limited to the given source name. GetAuditLogItems narrows
        /// further by task.
        /// </summary>
        [WebMethod, OperationContract, WebGet, MethodAccess("AuditLog", RoleAccessType.Read)]
        public DataSet GetAuditLogTasks(string sourceName)
        {
            return AuditLog.GetAuditLogTasks(sourceName);
        }

        [WebMethod, OperationContract, WebGet, MethodAccess("AuditLog", RoleAccessType.Read)]
        public DataSet GetAuditLogItems(string sourceName, string taskName)
        {
            return AuditLog.GetAuditLogItems(sourceName, taskName);
        }

        [WebMethod, OperationContract, WebGet, MethodAccess("AuditLog", RoleAccessType.Read)]
        public DataSet GetAuditLogCustomers(int userID)
        {
            return AuditLog.GetAuditLogCustomers(userID);
        }

        [WebMethod, OperationContract, WebGet, MethodAccess("AuditLog", RoleAccessType.Read)]
        public DataSet GetAuditLogCustomerOrganizations(int userID)
        {
            return AuditLog.GetAuditLogCustomerOrganizations(userID);
        }

        [WebMethod, OperationContract, WebGet, MethodAccess("AuditLog", RoleAccessType.Read)]
        public LogRecord GetAuditLogRecord(string recordId)
        {
            // The record id is a string, not an int like the other ids here.
            return AuditLog.GetAuditLogRecord(recordId);
        }

        [WebMethod, OperationContract, WebInvoke(Method = "DELETE"), MethodAccess("AuditLog", RoleAccessType.ManageWrite)]
        public int DeleteAuditLogRecords(int userId, int itemId, string itemName, DateTime startDate, DateTime endDate, int severityId, string sourceName, string taskName)
        {
            // Records are selected by user, item, date range, severity, source and task. The int
            // result comes back from AuditLog unchanged.
            return AuditLog.DeleteAuditLogRecords(userId, itemId, itemName, startDate, endDate, severityId, sourceName, taskName);
        }

        [WebMethod, OperationContract, WebInvoke(Method = "DELETE"), MethodAccess("AuditLog", RoleAccessType.ManageWrite)]
        public int DeleteAuditLogRecordsComplete()
        {
            // This delete takes no filter at all and still requires only ManageWrite on AuditLog.
            return AuditLog.DeleteAuditLogRecordsComplete();
        }
    }
}
