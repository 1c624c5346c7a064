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
    }
}
