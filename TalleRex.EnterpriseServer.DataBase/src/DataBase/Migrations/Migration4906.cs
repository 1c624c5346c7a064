using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// 15453: register the scheduled task that deletes expired diagnostic bundles, with its
    /// retention in days and the age in hours after which a pending upload counts as abandoned.
    /// </summary>
    [Migration(4906, "#15453 Register the diagnostic bundle purge scheduled task")]
    public class Migration4906 : Migration
    {
        /// <summary>
        /// Applies the migration
        /// </summary>
        public override void Up()
        {
            // TaskID 'SCHEDULE_TASK_DIAGNOSTIC_BUNDLE_PURGE' is administrator only, like the
            // protection monitor. The defaults keep available bundles for 30 days, and a pending
            // upload older than 24 hours counts as abandoned. For example, a bundle requested at
            // noon that is still pending at noon the next day qualifies for the sweep. The guards
            // keep a rerun from duplicating rows or resetting edited values.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_DIAGNOSTIC_BUNDLE_PURGE')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES ('SCHEDULE_TASK_DIAGNOSTIC_BUNDLE_PURGE', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.DeviceDiagnosticBundlePurgeTask, TalleRex.EnterpriseServer.Code', 1);
END

IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_DIAGNOSTIC_BUNDLE_PURGE' AND ParameterID = 'NUMBER_OF_DAYS')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_DIAGNOSTIC_BUNDLE_PURGE', 'NUMBER_OF_DAYS', 'Integer', '30', 1);
END

IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_DIAGNOSTIC_BUNDLE_PURGE' AND ParameterID = 'ABANDONED_UPLOAD_HOURS')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_DIAGNOSTIC_BUNDLE_PURGE', 'ABANDONED_UPLOAD_HOURS', 'Integer', '24', 2);
END
GO
");
        }

        /// <summary>
        /// Reverts the migration
        /// </summary>
        public override void Down()
        {
        }
    }
}
