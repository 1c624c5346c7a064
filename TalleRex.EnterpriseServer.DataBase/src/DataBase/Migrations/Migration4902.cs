/*
 * Adds three parameters to the protection monitor task that Migration4899 registered: the collapse
 * threshold, the ticket switch and the auto-resume switch. Each insert is guarded on TaskID and
 * ParameterID and runs in its own batch. ParameterOrder continues at 3, 4 and 5, after ORG_ITEM_ID
 * and ALERT_EMAILS.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// 16241: the monitor's threshold, its ticket, and its auto-resume decision become
    /// scheduled task parameters.
    /// Re-run safe: each row is guarded.
    /// </summary>
    [Migration(4902, "#16241: Microsoft 365 Backup protection monitor - threshold, ticket and auto-resume parameters")]
    public class Migration4902 : Migration
    {
        /// <summary>
        /// Applies the migration
        /// </summary>
        public override void Up()
        {
            // Defaults are stored as text: N'10' for the Integer threshold, and N'false' and
            // N'true' for the Boolean switches, so tickets stay off and auto-resume stays on until
            // changed. At 10, a tenant that previously had 200 protected units is judged against a
            // drop of 20 units.
            this.Execute.Sql(@"
-- COLLAPSE_THRESHOLD_PERCENT: a drop of this share of previously protected units is a collapse.
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters]
               WHERE [TaskID] = N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR'
                 AND [ParameterID] = N'COLLAPSE_THRESHOLD_PERCENT')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
        ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder])
    VALUES (N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR', N'COLLAPSE_THRESHOLD_PERCENT', N'Integer', N'10', 3)
END
GO

-- CREATE_CW_TICKET: a critical finding raises a ConnectWise ticket for the customer.
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters]
               WHERE [TaskID] = N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR'
                 AND [ParameterID] = N'CREATE_CW_TICKET')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
        ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder])
    VALUES (N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR', N'CREATE_CW_TICKET', N'Boolean', N'false', 4)
END
GO

-- AUTO_RESUME_TAKEOVER: finish a stranded onboarding on a tenant where TalleRex is the controller.
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters]
               WHERE [TaskID] = N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR'
                 AND [ParameterID] = N'AUTO_RESUME_TAKEOVER')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
        ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder])
    VALUES (N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR', N'AUTO_RESUME_TAKEOVER', N'Boolean', N'true', 5)
END
GO
");
        }

        /// <summary>
        /// Reverts the migration
        /// </summary>
        public override void Down()
        {
            // Removes only these three parameter rows and leaves the two that Migration4899 added.
            this.Execute.Sql(@"
DELETE FROM [dbo].[ScheduleTaskParameters]
WHERE [TaskID] = N'SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR'
  AND [ParameterID] IN (N'COLLAPSE_THRESHOLD_PERCENT', N'CREATE_CW_TICKET', N'AUTO_RESUME_TAKEOVER')
GO
");
        }
    }
}
