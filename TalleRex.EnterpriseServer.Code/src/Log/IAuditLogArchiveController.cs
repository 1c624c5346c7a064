/*
 * Every member is synchronous. The reads return DataSets or a single LogRecordArchive, and the
 * delete returns an int.
 */
using TalleRex.EnterpriseServer.Base.Log;
using System;
using System.Data;

namespace TalleRex.EnterpriseServer.Code.Log
{
	using TalleRex.EnterpriseServer.Base.HostedSolution;
	using TalleRex.Providers.Base.HostedSolution;
	using System;
	using global::System.Data;

	/// <summary>
	/// Read and purge of the audit log archive.
	/// </summary>
	public interface IAuditLogArchiveController
	{
		/// <summary>
		/// One call combines filtering, sorting by a column name, row paging through startRow and
		/// maximumRows, three independent severity flags, and whether to include the execution log.
		/// </summary>
		DataSet GetAuditLogRecordsPaged(int userId, int packageId, int itemId, string itemName, DateTime startDate, DateTime endDate, string sourceName, string taskName, int customerId, int customerOrganizationId, string sortColumn, int startRow, int maximumRows, bool isInformation, bool isWarning, bool isError, bool withExecutionLog);

		DataSet GetAuditLogSources();

		DataSet GetAuditLogTasksWithSource(string sourceName);

		DataSet GetAuditLogItems(string sourceName, string taskName);

		DataSet GetAuditLogCustomers(int userId);

		DataSet GetAuditLogCustomerOrganizations(int userId);

		/// <summary>
		/// The record id here is a string, unlike the long id that
		/// IAuditLogController.GetAuditLogRecord takes.
		/// </summary>
		LogRecordArchive GetAuditLogRecord(string recordId);

		/// <summary>
		/// timeout is 0 when omitted, and the security context user is passed separately from the
		/// userId filter.
		/// </summary>
		int DeleteAuditLogRecords(int securityContextUserId, int userId, int itemId, string itemName, DateTime startDate, DateTime endDate, int severityId, string sourceName, string taskName, int timeout = 0);
	}
}
