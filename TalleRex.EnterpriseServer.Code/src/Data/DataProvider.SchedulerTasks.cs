using System;
using System.Data;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Code.Log;

namespace TalleRex.EnterpriseServer.Code.Data
{
    // The AuditLogMigrationState table (Migration 4771) has no procedures: its single row (Id = 1) is read and
    // written with parameterized statements.
    public partial class DataProvider
    {
        public AuditLogMigrationState GetAuditLogMigrationState()
        {
            var state = new AuditLogMigrationState();
            using (IDataReader reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text,
                "SELECT State, AuditLogDbName, LastCopiedAuditLogId, AuditLogRowsRemaining, StartedUtc, CompletedUtc, LastErrorUtc, LastErrorMessage FROM dbo.AuditLogMigrationState WHERE Id = 1"))
            {
                if (reader.Read())
                {
                    state.State = reader["State"] as string ?? AuditLogMigrationState.StateNotStarted;
                    state.AuditLogDbName = reader["AuditLogDbName"] as string;
                    state.LastCopiedAuditLogId = Convert.ToInt64(reader["LastCopiedAuditLogId"]);
                    state.AuditLogRowsRemaining = reader["AuditLogRowsRemaining"] as long?;
                    state.StartedUtc = reader["StartedUtc"] as DateTime?;
                    state.CompletedUtc = reader["CompletedUtc"] as DateTime?;
                    state.LastErrorUtc = reader["LastErrorUtc"] as DateTime?;
                    state.LastErrorMessage = reader["LastErrorMessage"] as string;
                }
            }
            return state;
        }

        public void UpdateAuditLogMigrationState(AuditLogMigrationState state)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text,
                "UPDATE dbo.AuditLogMigrationState SET State = @State, AuditLogDbName = @AuditLogDbName, LastCopiedAuditLogId = @LastCopiedAuditLogId, " +
                "AuditLogRowsRemaining = @AuditLogRowsRemaining, StartedUtc = @StartedUtc, CompletedUtc = @CompletedUtc, LastErrorUtc = @LastErrorUtc, " +
                "LastErrorMessage = @LastErrorMessage WHERE Id = 1",
                new SqlParameter("@State", state.State),
                new SqlParameter("@AuditLogDbName", (object)state.AuditLogDbName ?? DBNull.Value),
                new SqlParameter("@LastCopiedAuditLogId", state.LastCopiedAuditLogId),
                new SqlParameter("@AuditLogRowsRemaining", (object)state.AuditLogRowsRemaining ?? DBNull.Value),
                new SqlParameter("@StartedUtc", (object)state.StartedUtc ?? DBNull.Value),
                new SqlParameter("@CompletedUtc", (object)state.CompletedUtc ?? DBNull.Value),
                new SqlParameter("@LastErrorUtc", (object)state.LastErrorUtc ?? DBNull.Value),
                new SqlParameter("@LastErrorMessage", (object)state.LastErrorMessage ?? DBNull.Value));
        }

        public string GetServerAdminEmail()
        {
            using (IDataReader reader = GetUserByIdInternally(1))
            {
                return reader.Read() ? reader["Email"] as string : null;
            }
        }

        public string GetUpdateDashboardNotificationEmails()
        {
            using (IDataReader reader = GetUserSettings(1, 1, "UpdateDashboard"))
            {
                while (reader.Read())
                {
                    if (string.Equals(reader["PropertyName"] as string, "EmailsNotification", StringComparison.OrdinalIgnoreCase))
                        return reader["PropertyValue"] as string;
                }
            }
            return null;
        }
    }
}
