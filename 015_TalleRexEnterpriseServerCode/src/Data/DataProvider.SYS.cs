using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.System;

namespace TalleRex.EnterpriseServer.Code.Data
{
    // SystemController's members. SetSystemSetting, the breach lookup, the audit-log lookup and the task parameter default have no
    // procedure in 018's migrations: they are parameterized statements on the tables those migrations create.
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
    }
}
