/*
 * Registers a scheduled task row in ScheduleTasks, bound to a type name and RoleID 1, together
 * with three parameters ordered 1 to 3. Two are String parameters defaulting to an empty string,
 * and CHECK_TIME is a DateTime with a NULL default.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4488, "[#13027] Add Users Not Checked In Scheduled Task - CHECK_TIME parameter is required")]
    public class Migration4488 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // IF NOT EXISTS checks only the task row, so the parameter rows are inserted only
            // together with a new task. If the task already exists, none of them is added,
            // CHECK_TIME included.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_USERS_NOT_CHECKED_IN')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
	VALUES ('SCHEDULE_TASK_USERS_NOT_CHECKED_IN', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.UsersNotCheckedInTask, TalleRex.EnterpriseServer.Code', 1);

	-- Add task parameters
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
	VALUES ('SCHEDULE_TASK_USERS_NOT_CHECKED_IN', 'EMAIL_FOR_SEND', 'String', '', 1);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
	VALUES ('SCHEDULE_TASK_USERS_NOT_CHECKED_IN', 'CC_RECIPIENTS', 'String', '', 2);

    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
	VALUES ('SCHEDULE_TASK_USERS_NOT_CHECKED_IN', 'CHECK_TIME', 'DateTime', NULL, 3);
END
GO
                ");
        }

        public override void Down()
        {
        }
    }
}
