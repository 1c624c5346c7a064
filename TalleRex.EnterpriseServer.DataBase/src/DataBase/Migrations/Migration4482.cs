/*
 * Registers a scheduler task type with its two e-mail parameters and one Schedule row, all inside
 * a single SQL batch. The IF NOT EXISTS on ScheduleTasks guards the whole block, so the parameters
 * and schedule are inserted only when the task row itself is new, and a task row that already
 * exists gets none of them added.
 */
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.Runner;
using Microsoft.Data.SqlClient;



namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4482, "Users Checked In Over 8 Hours - Scheduled Task for Check-Out Reminders")]
    public class Migration4482 : Migration
    {
        public override void Up()
        {
            // NextRun is set one hour after the server's current time and LastRun is NULL, so the
            // schedule first fires an hour after the migration rather than at once.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_USERS_CHECKED_IN_OVER_8_HOURS')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_USERS_CHECKED_IN_OVER_8_HOURS', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.UsersCheckedInOver8HoursTask, TalleRex.EnterpriseServer.Code', 1);
	
	-- Add task parameters
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_USERS_CHECKED_IN_OVER_8_HOURS', 'EMAIL_FOR_SEND', 'String', '', 1);
	
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_USERS_CHECKED_IN_OVER_8_HOURS', 'CC_RECIPIENTS', 'String', '', 2);

    INSERT INTO Schedule (
        TaskID, PackageID, ScheduleName, ScheduleTypeID,
        Interval, StartTime, LastRun, NextRun, Enabled, PriorityID,
        HistoriesNumber, MaxExecutionTime, MonthDay
    ) VALUES (
        'SCHEDULE_TASK_USERS_CHECKED_IN_OVER_8_HOURS',
        1,
        'Users Checked In Over 8 Hours',
        'Interval',
        3600,
        '09:00:00',
        NULL,
        DATEADD(HOUR, 1, GETDATE()),
        1,
        'Normal',
        10,
        120,
        0
    )
END
GO
                ");
        }

        public override void Down()
        {
        }
    }
}
