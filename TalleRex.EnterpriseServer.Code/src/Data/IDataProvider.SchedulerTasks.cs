using TalleRex.EnterpriseServer.Code.Log;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>
        /// The audit-log move's checkpoint: the single row of the AuditLogMigrationState table (Migration 4771).
        /// </summary>
        AuditLogMigrationState GetAuditLogMigrationState();

        void UpdateAuditLogMigrationState(AuditLogMigrationState state);

        /// <summary>
        /// The e-mail address of the server administrator (user 1).
        /// </summary>
        string GetServerAdminEmail();

        /// <summary>
        /// The comma-separated addresses the Update Dashboard notifies: user 1's "UpdateDashboard" setting
        /// EmailsNotification, where the portal's Update Dashboard stores them.
        /// </summary>
        string GetUpdateDashboardNotificationEmails();
    }
}
