/*
 * Reads return a typed AuditLogRecordsPaged, DataSets, or a single LogRecord found by a long id,
 * and the deletes return int counts. The paged read and the XLSX export take the same
 * AuditLogTablePagedFilter, so one filter drives both the screen and the file.
 */
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Tasks;

namespace TalleRex.EnterpriseServer.Code.Log
{
	using TalleRex.EnterpriseServer.Base.HostedSolution;
	using TalleRex.EnterpriseServer.Code.Common;
	using TalleRex.Providers.Base.HostedSolution;
	using global::System.Data;

	// Audit log record reads, XLSX export, the clear family and the manual
	// CreateAuditLogEntry write path.
	public interface IAuditLogController
	{
		AuditLogRecordsPaged GetAuditLogRecordsPaged(AuditLogTablePagedFilter filter);

		byte[] GenerateAuditLogXlsx(AuditLogTablePagedFilter filter);

		ExecutionLog GetExecutionLog(byte[] binary);


		DataSet GetAuditLogSources();

		DataSet GetAuditLogTasks(string sourceName);

		DataSet GetAuditLogTasksWithSource(string sourceName);

		DataSet GetAuditLogItems(string sourceName, string taskName);

		DataSet GetAuditLogCustomers(int userId);

		DataSet GetAuditLogCustomerOrganizations(int userId);

		LogRecord GetAuditLogRecord(long id);

		int DeleteAuditLogRecords(AuditLogClearFilter filter);

		/// <summary>
		/// This overload differs from the previous one only in taking an explicit timeout.
		/// </summary>
		int DeleteAuditLogRecords(AuditLogClearFilter filter, int timeout);

		/// <summary>
		/// Count and delete share AuditLogUserClearFilter, so one filter can be counted first and
		/// then deleted.
		/// </summary>
		int CountAuditLogRecordsForUser(AuditLogUserClearFilter filter);

		int DeleteAuditLogRecordsForUser(AuditLogUserClearFilter filter);

		int DeleteAuditLogRecordsComplete();

		void CreateAuditLogEntry(string username, BackgroundTask task);
	}
}
