using System;
using System.Data;
using TalleRex.EnterpriseServer.Base.System;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>One property of a SystemSettings group, added or replaced (PropertyValueInt beside the text value).</summary>
        void SetSystemSetting(string settingsName, string propertyName, string value, int? valueInt);

        /// <summary>
        /// True when the password's SHA-1 stands in the breached-passwords database more often than the tolerance allows.
        /// </summary>
        bool IsPasswordCompromised(string connectionString, string password, int passwordBreachTolerance);

        /// <summary>The account-management quotas (procedure GetAccountManagementQuotas, Migration 4074), with a space's values.</summary>
        DataSet GetAccountManagementQuotas(int? packageId);

        void DeleteGeneralAccessTokenExpired();

        int AddGeneralAccessToken(GeneralAccessToken token);

        void DeleteGeneralAccessToken(int id);

        /// <summary>The newest audit-log record whose item name matches the LIKE pattern; nulls when none does.</summary>
        (long? Id, DateTime? StartDate, int? SeverityId) GetLastAuditLogRecordByItemNameLike(string itemNamePattern);

        /// <summary>The default value of one parameter of a scheduler task (ScheduleTaskParameters.DefaultValue).</summary>
        void UpdateScheduleTaskParameterDefault(string taskId, string parameterId, string defaultValue);

        /// <summary>The audit log's distinct task names of a source ('' for every source), with their source.</summary>
        DataSet GetAuditLogTasksWithSource(string sourceName);

        /// <summary>
        /// The audit log's distinct item names of a source and task ('' for all), of records of the user and the users below
        /// (0: every record; an administrator passes 0).
        /// </summary>
        DataSet GetAuditLogItems(string sourceName, string taskName, int userId);

        /// <summary>DeleteAuditLogRecords over the audit log's datetimeoffset dates (procedure DeleteAuditLogRecords, Migration 4581).</summary>
        int DeleteAuditLogRecords(int actorId, int userId, int itemId, string itemName,
            DateTimeOffset startDate, DateTimeOffset endDate, int severityId, string sourceName, string taskName, int timeout);

        // The audit-log archive: the audit log before Migration 4581, renamed AuditLogArchive.
        DataSet GetAuditLogArchiveRecordsPaged(int actorId, int userId, int packageId, int itemId,
            string itemName, DateTime startDate, DateTime endDate, string sourceName, string taskName, int customerId,
            int customerOrganizationId, string sortColumn, int startRow, int maximumRows,
            bool isInformation, bool isWarning, bool isError, bool withExecutionLog);

        DataSet GetAuditLogArchiveSources();

        DataSet GetAuditLogArchiveTasksWithSource(string sourceName);

        DataSet GetAuditLogArchiveItems(string sourceName, string taskName, int userId);

        IDataReader GetAuditLogArchiveRecord(string recordId);

        int DeleteAuditLogArchiveRecords(int actorId, int userId, int itemId, string itemName,
            DateTime startDate, DateTime endDate, int severityId, string sourceName, string taskName, int timeout);
    }
}
