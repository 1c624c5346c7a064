using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.System;

namespace TalleRex.EnterpriseServer.Code.Data
{
    // SystemController's members. SetSystemSetting, the breach lookup, the audit-log lookup and the task parameter default have no
    // procedure in TalleRex.EnterpriseServer.DataBase's migrations: they are parameterized statements on the tables those migrations create.
    public partial class DataProvider
    {
        public void SetSystemSetting(string settingsName, string propertyName, string value, int? valueInt)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text,
                "IF EXISTS (SELECT 1 FROM dbo.SystemSettings WHERE SettingsName = @SettingsName AND PropertyName = @PropertyName) " +
                "UPDATE dbo.SystemSettings SET PropertyValue = @PropertyValue, PropertyValueInt = @PropertyValueInt WHERE SettingsName = @SettingsName AND PropertyName = @PropertyName " +
                "ELSE INSERT INTO dbo.SystemSettings (SettingsName, PropertyName, PropertyValue, PropertyValueInt) VALUES (@SettingsName, @PropertyName, @PropertyValue, @PropertyValueInt)",
                new SqlParameter("@SettingsName", settingsName),
                new SqlParameter("@PropertyName", propertyName),
                new SqlParameter("@PropertyValue", (object)value ?? DBNull.Value),
                new SqlParameter("@PropertyValueInt", (object)valueInt ?? DBNull.Value));
        }

        // The breached-passwords list as published (upper-case SHA-1 and how often it was seen), loaded into a table
        // PwnedPasswords (Hash, Prevalence) of the database the policy's connection string names.
        public bool IsPasswordCompromised(string connectionString, string password, int passwordBreachTolerance)
        {
            string hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(password ?? string.Empty)));
            object prevalence = SqlHelper.ExecuteScalar(connectionString, CommandType.Text,
                "SELECT TOP 1 Prevalence FROM dbo.PwnedPasswords WHERE Hash = @Hash", new SqlParameter("@Hash", hash));
            return prevalence != null && prevalence != DBNull.Value && Convert.ToInt64(prevalence) > passwordBreachTolerance;
        }

        public DataSet GetAccountManagementQuotas(int? packageId)
        {
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAccountManagementQuotas",
                new SqlParameter("@PackageID", (object)packageId ?? DBNull.Value));
        }

        public void DeleteGeneralAccessTokenExpired()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteGeneralAccessTokenExpired");
        }

        public int AddGeneralAccessToken(GeneralAccessToken token)
        {
            var outId = new SqlParameter("@Id", SqlDbType.Int) { Direction = ParameterDirection.Output };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddGeneralAccessToken",
                new SqlParameter("@AccessTokenGuid", token.AccessTokenGuid),
                new SqlParameter("@TokenType", (int)token.TokenType),
                new SqlParameter("@ExpirationDate", token.ExpirationDate),
                new SqlParameter("@TokenData", (object)token.TokenData ?? DBNull.Value),
                outId);
            return ToValue<int>(outId.Value);
        }

        public void DeleteGeneralAccessToken(int id)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteGeneralAccessToken", new SqlParameter("@ID", id));
        }

        public (long? Id, DateTime? StartDate, int? SeverityId) GetLastAuditLogRecordByItemNameLike(string itemNamePattern)
        {
            using (IDataReader reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text,
                "SELECT TOP 1 Id, StartDate, SeverityId FROM dbo.AuditLog WHERE ItemName LIKE @ItemName ORDER BY StartDate DESC",
                new SqlParameter("@ItemName", itemNamePattern)))
            {
                if (!reader.Read())
                    return (null, null, null);
                return (Convert.ToInt64(reader["Id"]), ((DateTimeOffset)reader["StartDate"]).UtcDateTime, Convert.ToInt32(reader["SeverityId"]));
            }
        }

        public void UpdateScheduleTaskParameterDefault(string taskId, string parameterId, string defaultValue)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text,
                "UPDATE dbo.ScheduleTaskParameters SET DefaultValue = @DefaultValue WHERE TaskID = @TaskID AND ParameterID = @ParameterID",
                new SqlParameter("@TaskID", taskId), new SqlParameter("@ParameterID", parameterId), new SqlParameter("@DefaultValue", (object)defaultValue ?? DBNull.Value));
        }

        // The audit log's and its archive's lists of sources, tasks and items have no procedure in TalleRex.EnterpriseServer.DataBase's migrations
        // (Migration 4581 renamed the old table AuditLogArchive): parameterized statements on the two tables.
        private const string AuditLogTasksWithSourceSql =
            "SELECT DISTINCT SourceName, TaskName FROM dbo.{0} WHERE TaskName IS NOT NULL AND (ISNULL(@SourceName, '') = '' OR SourceName = @SourceName)";

        private const string AuditLogItemsSql =
            "SELECT DISTINCT ItemName FROM dbo.{0} WHERE ItemName IS NOT NULL AND ItemName <> '' " +
            "AND (ISNULL(@SourceName, '') = '' OR SourceName = @SourceName) AND (ISNULL(@TaskName, '') = '' OR TaskName = @TaskName) " +
            "AND (@UserID = 0 OR UserID IN (SELECT UserID FROM dbo.UsersTree(@UserID, 1)))";

        public DataSet GetAuditLogTasksWithSource(string sourceName)
        {
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, string.Format(AuditLogTasksWithSourceSql, "AuditLog"),
                new SqlParameter("@SourceName", (object)sourceName ?? DBNull.Value));
        }

        public DataSet GetAuditLogItems(string sourceName, string taskName, int userId)
        {
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, string.Format(AuditLogItemsSql, "AuditLog"),
                new SqlParameter("@SourceName", (object)sourceName ?? DBNull.Value),
                new SqlParameter("@TaskName", (object)taskName ?? DBNull.Value),
                new SqlParameter("@UserID", userId));
        }

        public int DeleteAuditLogRecords(int actorId, int userId, int itemId, string itemName,
            DateTimeOffset startDate, DateTimeOffset endDate, int severityId, string sourceName, string taskName, int timeout)
        {
            var outRecordsCount = new SqlParameter("@RecordsCount", SqlDbType.Int) { Direction = ParameterDirection.Output };
            // 0: the default command timeout.
            SqlHelper.ExecuteNonQuery(ConnectionString, timeout > 0 ? timeout : null, CommandType.StoredProcedure, ObjectQualifier + "DeleteAuditLogRecords",
                outRecordsCount,
                new SqlParameter("@ActorId", actorId),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@ItemId", itemId),
                new SqlParameter("@ItemName", (object)itemName ?? DBNull.Value),
                new SqlParameter("@StartDate", startDate),
                new SqlParameter("@EndDate", endDate),
                new SqlParameter("@SeverityId", severityId),
                new SqlParameter("@SourceName", (object)sourceName ?? DBNull.Value),
                new SqlParameter("@TaskName", (object)taskName ?? DBNull.Value));
            return ToValue<int>(outRecordsCount.Value);
        }

        public DataSet GetAuditLogArchiveRecordsPaged(int actorId, int userId, int packageId, int itemId,
            string itemName, DateTime startDate, DateTime endDate, string sourceName, string taskName, int customerId,
            int customerOrganizationId, string sortColumn, int startRow, int maximumRows,
            bool isInformation, bool isWarning, bool isError, bool withExecutionLog)
        {
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAuditLogArchiveRecordsPaged",
                new SqlParameter("@ActorID", actorId),
                new SqlParameter("@UserID", userId),
                new SqlParameter("@PackageID", packageId),
                new SqlParameter("@ItemID", itemId),
                new SqlParameter("@ItemName", (object)itemName ?? DBNull.Value),
                new SqlParameter("@StartDate", startDate),
                new SqlParameter("@EndDate", endDate),
                new SqlParameter("@SourceName", (object)sourceName ?? DBNull.Value),
                new SqlParameter("@TaskName", (object)taskName ?? DBNull.Value),
                new SqlParameter("@CustomerID", customerId),
                new SqlParameter("@CustomerOrganizationID", customerOrganizationId),
                new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value),
                new SqlParameter("@StartRow", startRow),
                new SqlParameter("@MaximumRows", maximumRows),
                new SqlParameter("@IsInformation", isInformation),
                new SqlParameter("@IsWarning", isWarning),
                new SqlParameter("@IsError", isError),
                new SqlParameter("@WithExecutionLog", withExecutionLog));
        }

        public DataSet GetAuditLogArchiveSources()
        {
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text,
                "SELECT DISTINCT SourceName FROM dbo.AuditLogArchive WHERE SourceName IS NOT NULL");
        }

        public DataSet GetAuditLogArchiveTasksWithSource(string sourceName)
        {
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, string.Format(AuditLogTasksWithSourceSql, "AuditLogArchive"),
                new SqlParameter("@SourceName", (object)sourceName ?? DBNull.Value));
        }

        public DataSet GetAuditLogArchiveItems(string sourceName, string taskName, int userId)
        {
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, string.Format(AuditLogItemsSql, "AuditLogArchive"),
                new SqlParameter("@SourceName", (object)sourceName ?? DBNull.Value),
                new SqlParameter("@TaskName", (object)taskName ?? DBNull.Value),
                new SqlParameter("@UserID", userId));
        }

        public IDataReader GetAuditLogArchiveRecord(string recordId)
        {
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAuditLogArchiveRecord",
                new SqlParameter("@RecordID", (object)recordId ?? DBNull.Value));
        }

        public int DeleteAuditLogArchiveRecords(int actorId, int userId, int itemId, string itemName,
            DateTime startDate, DateTime endDate, int severityId, string sourceName, string taskName, int timeout)
        {
            var outRecordsCount = new SqlParameter("@RecordsCount", SqlDbType.Int) { Direction = ParameterDirection.Output };
            // 0: the default command timeout.
            SqlHelper.ExecuteNonQuery(ConnectionString, timeout > 0 ? timeout : null, CommandType.StoredProcedure, ObjectQualifier + "DeleteAuditLogArchiveRecords",
                outRecordsCount,
                new SqlParameter("@ActorID", actorId),
                new SqlParameter("@UserID", userId),
                new SqlParameter("@ItemID", itemId),
                new SqlParameter("@ItemName", (object)itemName ?? DBNull.Value),
                new SqlParameter("@StartDate", startDate),
                new SqlParameter("@EndDate", endDate),
                new SqlParameter("@SeverityID", severityId),
                new SqlParameter("@SourceName", (object)sourceName ?? DBNull.Value),
                new SqlParameter("@TaskName", (object)taskName ?? DBNull.Value));
            return ToValue<int>(outRecordsCount.Value);
        }
    }
}
