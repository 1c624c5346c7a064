/*
 * Changes the stored audit-log database suffix default from '_Audit_Log' to '_AuditLog' in one
 * schedule-task parameter and one system setting.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
[Migration(4774, "Rename AuditLog DB suffix default from _Audit_Log to _AuditLog to avoid double underscore in filesystem database name")]
    public class Migration4774 : Migration
    {
        public override void Up()
        {
            // Each UPDATE matches only rows that still hold '_Audit_Log', so any other value is
            // kept and a rerun changes nothing.
            Execute.Sql(@"
UPDATE [dbo].[ScheduleTaskParameters]
SET    [DefaultValue] = N'_AuditLog'
WHERE  [TaskID]       = N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB'
  AND  [ParameterID]  = N'DB_SUFFIX'
  AND  CAST([DefaultValue] AS NVARCHAR(MAX)) = N'_Audit_Log'

UPDATE [dbo].[SystemSettings]
SET    [PropertyValue] = N'_AuditLog'
WHERE  [SettingsName]  = N'AuditLogSettings'
  AND  [PropertyName]  = N'AuditLogDbSuffix'
  AND  CAST([PropertyValue] AS NVARCHAR(MAX)) = N'_Audit_Log'
");
        }

        public override void Down()
        {
        }
    }
}
