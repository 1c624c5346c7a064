/*
 * Exposes audit-log writing, querying and deletion under esAuditLog, forwarding each call to an
 * esAuditLog object. Every action declares MethodAccess on the AuditLog area, with Write for
 * logging and deletion and Read for queries. Writes, the paged query and the filtered delete take
 * a nested args class as the JSON body. Lookups take their keys from the path: tasks by source
 * name, and items by source and task name. Query results are returned as DataSet objects.
 */
namespace TalleRex.EnterpriseServer.WebServices {
	using System;
	using System.Data;
	using System.Web.Services;
	using TalleRex.Providers;
	using TalleRex.Common;
	using System.Web;
	using System.ComponentModel;
    using TalleRex.Core;
    using TalleRex.Core.Web;
    using System.Web.Http;
	using TalleRex.EnterpriseServer;
	
	[ToolboxItem(false)]
	[DesignerCategory("")]
	[System.Diagnostics.DebuggerStepThrough()]
	[SecurityPolicy("ServerPolicy")]
    [RoutePrefix("esAuditLog")]
    [global::System.CodeDom.Compiler.GeneratedCode("TalleRex", "2.0.0.2586")]
	public class esAuditLogController : ApiController {
		/// <summary>
		/// Created with each controller instance, so each request uses its own esAuditLog object.
		/// </summary>
		private esAuditLog _service = new esAuditLog();

		/// <summary>
		/// The four strings are forwarded as given; parameters travels as one string, and a member
		/// missing from the JSON arrives as null.
		/// </summary>
		[FromBody]
		public class WriteInfoArgs {
			public string source { get; set; }
			public string taskName { get; set; }
			public string itemName { get; set; }
			public string parameters { get; set; }
		}

        [MethodAccess("AuditLog", RoleAccessType.Write)]
        [Route("WriteInfo")]
        [HttpPost]
		public  void WriteInfo([FromBody]WriteInfoArgs body) {
			_service.WriteInfo(body.source,body.taskName,body.itemName,body.parameters);
		}

		/// <summary>
		/// This has the same shape as WriteInfoArgs plus warningText, which the service receives
		/// between itemName and parameters.
		/// </summary>
		[FromBody]
		public class WriteWarningArgs {
			public string source { get; set; }
			public string taskName { get; set; }
			public string itemName { get; set; }
			public string warningText { get; set; }
			public string parameters { get; set; }
		}

        [MethodAccess("AuditLog", RoleAccessType.Write)]
        [Route("WriteWarning")]
        [HttpPost]
		public  void WriteWarning([FromBody]WriteWarningArgs body) {
			_service.WriteWarning(body.source,body.taskName,body.itemName,body.warningText,body.parameters);
		}

		/// <summary>
		/// These inputs are posted rather than put in the path because there are seventeen of them.
		/// The isInformation, isWarning and isError flags are separate fields, and any flag the
		/// client omits defaults to false.
		/// </summary>
		[FromBody]
		public class GetAuditLogRecordsPagedArgs {
			public int userId;
			public int packageId;
			public int itemId;
			public string itemName { get; set; }
			public DateTime startDate;
			public DateTime endDate;
			public string sourceName { get; set; }
			public string taskName { get; set; }
			public int customerID;
			public int customerOrganizationID;
			public string sortColumn { get; set; }
			public int startRow;
			public int maximumRows;
			public bool isInformation;
			public bool isWarning;
			public bool isError;
			public bool withExecutionLog;
		}

        [MethodAccess("AuditLog", RoleAccessType.Read)]
        [Route("GetAuditLogRecordsPaged")]
        [HttpPost]
		public  DataSet GetAuditLogRecordsPaged([FromBody]GetAuditLogRecordsPagedArgs body) {
			// The argument order must match the service signature. Several neighbours share a
			// type, such as userId, packageId, itemId, customerID and customerOrganizationID, or
			// startRow and maximumRows, so a swap would still compile.
			return _service.GetAuditLogRecordsPaged(body.userId,body.packageId,body.itemId,body.itemName,body.startDate,body.endDate,body.sourceName,body.taskName,body.customerID,body.customerOrganizationID,body.sortColumn,body.startRow,body.maximumRows,body.isInformation,body.isWarning,body.isError,body.withExecutionLog);
		}

        [MethodAccess("AuditLog", RoleAccessType.Read)]
        [Route("GetAuditLogSources")]
        [HttpGet]
		public  DataSet GetAuditLogSources() {
			return _service.GetAuditLogSources();
		}

        /// <summary>
        /// sourceName is bound from a single path segment, so it cannot contain a slash.
        /// </summary>
        [MethodAccess("AuditLog", RoleAccessType.Read)]
        [Route("GetAuditLogTasks/{sourceName}")]
        [HttpGet]
		public  DataSet GetAuditLogTasks(string sourceName) {
			return _service.GetAuditLogTasks(sourceName);
		}

        [MethodAccess("AuditLog", RoleAccessType.Read)]
        [Route("GetAuditLogItems/{sourceName}/{taskName}")]
        [HttpGet]
		public  DataSet GetAuditLogItems(string sourceName, string taskName) {
			return _service.GetAuditLogItems(sourceName,taskName);
		}

        [MethodAccess("AuditLog", RoleAccessType.Read)]
        [Route("GetAuditLogCustomers/{userID}")]
        [HttpGet]
		public  DataSet GetAuditLogCustomers(int userID) {
			return _service.GetAuditLogCustomers(userID);
		}

        [MethodAccess("AuditLog", RoleAccessType.Read)]
        [Route("GetAuditLogCustomerOrganizations/{userID}")]
        [HttpGet]
		public  DataSet GetAuditLogCustomerOrganizations(int userID) {
			return _service.GetAuditLogCustomerOrganizations(userID);
		}

        /// <summary>
        /// recordId is a string here, unlike the int ids used elsewhere in this controller, and it
        /// is matched as one path segment.
        /// </summary>
        [MethodAccess("AuditLog", RoleAccessType.Read)]
        [Route("GetAuditLogRecord/{recordId}")]
        [HttpGet]
		public  TalleRex.EnterpriseServer.LogRecord GetAuditLogRecord(string recordId) {
			return _service.GetAuditLogRecord(recordId);
		}

		/// <summary>
		/// The severity is filtered with one severityId integer instead of the three boolean flags
		/// used by the paged query.
		/// </summary>
		[FromBody]
		public class DeleteAuditLogRecordsArgs {
			public int userId;
			public int itemId;
			public string itemName { get; set; }
			public DateTime startDate;
			public DateTime endDate;
			public int severityId;
			public string sourceName { get; set; }
			public string taskName { get; set; }
		}

        [MethodAccess("AuditLog", RoleAccessType.Write)]
        [Route("DeleteAuditLogRecords")]
        [HttpPost]
		public  int DeleteAuditLogRecords([FromBody]DeleteAuditLogRecordsArgs body) {
			// It returns the integer the service returns.
			return _service.DeleteAuditLogRecords(body.userId,body.itemId,body.itemName,body.startDate,body.endDate,body.severityId,body.sourceName,body.taskName);
		}

        /// <summary>
        /// This takes no parameters, so a bare DELETE to this route invokes it; the returned
        /// integer comes from the service.
        /// </summary>
        [MethodAccess("AuditLog", RoleAccessType.Write)]
        [Route("DeleteAuditLogRecordsComplete")]
        [HttpDelete]
		public  int DeleteAuditLogRecordsComplete() {
			return _service.DeleteAuditLogRecordsComplete();
		}
	}
}
