using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Add Azure Alert Rules Sync scheduled task.
    ///
    /// The task itself is registered as an empty shell at server startup
    /// (SchedulerTasksInitializer.CreateShellScheduleTasksForNewServer runs on every
    /// start, not only the first); these rows give a fresh DB the task and its two
    /// parameters from the start. Existing DBs get them here - idempotent, like the
    /// azure task migrations 4845/4847. Matches the InstallerLite creation migration 4878.
    /// </summary>
    [Migration(4878, "#15206: Add Azure Alert Rules Sync scheduled task")]
    public class Migration4878 : Migration
    {
        /// <summary>
        /// The whole block depends only on the task row existing. If the task row is present but a
        /// parameter row is missing, the missing parameter is not added.
        /// </summary>
        public override void Up()
        {
            // RoleID 1 and the two defaults (item 0, empty notify address) are the values the
            // shell task starts with. TaskType must stay the assembly-qualified type name so the
            // scheduler can load the class.
            Execute.Sql(
@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_AZURE_ALERT_RULES_SYNC')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES ('SCHEDULE_TASK_AZURE_ALERT_RULES_SYNC', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline.AzureAlertRulesSyncTask, TalleRex.EnterpriseServer.Code', 1);

    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_AZURE_ALERT_RULES_SYNC', 'ORGANIZATION_ITEM_ID', 'Integer', '0', 1);

    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_AZURE_ALERT_RULES_SYNC', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 2);
END
GO
");
        }

        /// <summary>
        /// Down is empty, so rolling back keeps the task and its parameters.
        /// </summary>
        public override void Down()
        {
        }
    }
}
