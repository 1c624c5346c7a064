/*
 * Registers the protection monitor as a scheduled task and gives it a view configuration and two
 * parameters, ORG_ITEM_ID and ALERT_EMAILS. Up sends one SQL script that GO separators split into
 * batches. Each batch inserts one row only when no row with the same TaskID (and, for parameters,
 * ParameterID) exists, so a row already present keeps its values. Down deletes the parameter and
 * view rows before the task row, the reverse of the order Up creates them.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// 16230: registers the protection monitor, the scheduled check that catches a customer whose
    /// data stopped being protected, together with its view configuration and parameters.
    /// Re-run safe: every row is guarded, so this can be applied to a database another
    /// deployment path already brought up to date.
    /// </summary>
    [Migration(4899, "#16230: Microsoft 365 Backup protection monitor scheduler task")]
    public class Migration4899 : Migration
    {
        /// <summary>
        /// Applies the migration
        /// </summary>
        public override void Up()
        {
            // TaskType holds an assembly-qualified name of the form namespace.class, assembly, so
            // it stays tied to the task class's namespace, class name and assembly name.
            // ParameterOrder starts at 1 here, and Migration4902 continues at 3, 4 and 5 for the
            // same task. Defaults are stored as text whatever the DataTypeID, so the Integer
            // default is N'0' and the Email default is an empty string. The view configuration
            // guard checks TaskID alone, so any existing row for this task, whatever its
            // ConfigurationID, stops the insert.
            this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTasks]
               WHERE [TaskID] = N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR')
BEGIN
    INSERT INTO [dbo].[ScheduleTasks] ([TaskID], [TaskType], [RoleID])
    VALUES (
        N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR',
        N'TalleRex.EnterpriseServer.Code.SchedulerTasks.M365BackupProtectionMonitorTask, TalleRex.EnterpriseServer.Code',
        1  -- Administrator only
    )
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskViewConfiguration]
               WHERE [TaskID] = N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskViewConfiguration]
        ([TaskID], [ConfigurationID], [Environment], [Description])
    VALUES (
        N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR',
        N'ASP_NET',
        N'ASP.NET',
        N'Microsoft 365 Backup - protection monitor'
    )
END
GO

-- ORG_ITEM_ID: check a single organization instead of sweeping every tenant.
-- Default 0 = all organizations, which is the point of the task: Priderix was the
-- only tenant anyone was looking at. A specific id is for investigating one customer.
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters]
               WHERE [TaskID] = N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR'
                 AND [ParameterID] = N'ORG_ITEM_ID')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
        ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder])
    VALUES (N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR', N'ORG_ITEM_ID', N'Integer', N'0', 1)
END
GO

-- ALERT_EMAILS: semicolon-separated recipients of the regression alert.
-- Empty by default: detection never depends on mail being configured, since every
-- finding is recorded as a task error regardless.
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters]
               WHERE [TaskID] = N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR'
                 AND [ParameterID] = N'ALERT_EMAILS')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
        ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder])
    VALUES (N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR', N'ALERT_EMAILS', N'Email', N'', 2)
END
GO
");
        }

        /// <summary>
        /// Reverts the migration
        /// </summary>
        public override void Down()
        {
            // Each delete matches on TaskID alone, so every parameter row for this task goes,
            // including ones other migrations added. Deleting rows that are already gone affects
            // nothing, so Down can run again.
            this.Execute.Sql(@"
DELETE FROM [dbo].[ScheduleTaskParameters]
    WHERE [TaskID] = N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR'
GO

DELETE FROM [dbo].[ScheduleTaskViewConfiguration]
    WHERE [TaskID] = N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR'
GO

DELETE FROM [dbo].[ScheduleTasks]
    WHERE [TaskID] = N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR'
GO
");
        }
    }
}
