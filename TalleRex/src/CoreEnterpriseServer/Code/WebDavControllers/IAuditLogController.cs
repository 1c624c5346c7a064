/*
 * Declares audit log access: writing info and warning entries by source, task and item, and paged
 * queries with date, customer and severity filters. It also covers lookup lists for sources,
 * tasks, customers and organizations, reading one record by string id, and deletion.
 */
using System;
using System.Data;

namespace TalleRex.CoreEnterpriseServer.Code.WebDavControllers
{
    public interface IAuditLogController
    {
        void WriteInfo(string source, string taskName, string itemName, string parameters);
        void WriteWarning(string source, string taskName, string itemName, string warningText, string parameters);

        DataSet GetAuditLogRecordsPaged(int userId, int packageId, int itemId, string itemName, DateTime startDate,
            DateTime endDate, string sourceName, string taskName, int customerID, int customerOrganizationID, string sortColumn, int startRow,
            int maximumRows, bool isInformation, bool isWarning, bool isError, bool withExecutionLog);

        DataSet GetAuditLogSources();
        DataSet GetAuditLogTasks(string sourceName);
        DataSet GetAuditLogCustomers(int userID);
        DataSet GetAuditLogCustomerOrganizations(int userID);
        LogRecord GetAuditLogRecord(string recordId);

        /// <summary>
        /// Both deletions return an int; DeleteAuditLogRecordsComplete takes no filters.
        /// </summary>
        int DeleteAuditLogRecords(int userId, int itemId, string itemName, DateTime startDate, DateTime endDate,
            int severityId, string sourceName, string taskName);
        int DeleteAuditLogRecordsComplete();
    }
}
