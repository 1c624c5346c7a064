using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Remove unused PURVIEW_INFO_PROTECTION_ACTION and AUTOPILOT_ACTION parameters from the
    /// SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC task: first the ScheduleParameters rows of the
    /// schedules running that task, then the ScheduleTaskParameters rows themselves.
    /// </summary>
    [Migration(4746, "Remove unused PURVIEW_INFO_PROTECTION_ACTION and AUTOPILOT_ACTION parameters from SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC")]
    public class Migration4746 : Migration
    {
        /// <summary>
        /// Parameter values are removed before the task's parameter definitions, so no schedule
        /// keeps values for parameters that no longer exist.
        /// </summary>
        public override void Up()
        {
            // GO is a batch separator for client tools rather than T-SQL; this script relies on
            // the migration runner splitting on it.
            Execute.Sql(@"
DELETE FROM ScheduleParameters
WHERE ParameterID IN ('PURVIEW_INFO_PROTECTION_ACTION', 'AUTOPILOT_ACTION')
  AND ScheduleID IN (SELECT ScheduleID FROM Schedule WHERE TaskID = 'SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC');
GO

DELETE FROM ScheduleTaskParameters
WHERE TaskID = 'SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC'
  AND ParameterID IN ('PURVIEW_INFO_PROTECTION_ACTION', 'AUTOPILOT_ACTION');
GO
");
        }

        /// <summary>
        /// The deleted parameter rows are not recreated, so rolling back leaves the task without
        /// them.
        /// </summary>
        public override void Down()
        {
            // Not reversible.
        }
    }
}
