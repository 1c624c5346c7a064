/*
 * Registers a scheduled task type and its six input parameters in the task catalog tables, as one
 * SQL Server script run by Up. The whole script is guarded by a check on the task ID, so running
 * it again adds nothing.
 */
using System;
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3051, "#2693 Teams user plan assign task")]

    public class Migration3051 : Migration
    {
        public override void Up()
        {
            // The guard checks only dbo.ScheduleTasks. If the task row already exists, no
            // parameter rows are inserted, even if some of them are absent. TaskType holds a type
            // name and an assembly name separated by a comma. ParameterOrder numbers the
            // parameters 1 to 6. Defaults are stored as strings: '0' for the five Int parameters
            // and 'false' for the Boolean one.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_ASSIGN_TEAMS_USER_PLAN')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_ASSIGN_TEAMS_USER_PLAN', 'TalleRex.EnterpriseServer.AssignTeamsUserPlanTask, TalleRex.EnterpriseServer.Code', 0);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ASSIGN_TEAMS_USER_PLAN', 'USER_ID', 'Int', '0', 1);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ASSIGN_TEAMS_USER_PLAN', 'PLAN_ID_SOURCE', 'Int', '0', 2);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ASSIGN_TEAMS_USER_PLAN', 'PLAN_ID_DESTINATION', 'Int', '0', 3);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ASSIGN_TEAMS_USER_PLAN', 'ITEM_ID', 'Int', '0', 4);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ASSIGN_TEAMS_USER_PLAN', 'ACCOUNT_ID', 'Int', '0', 5);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ASSIGN_TEAMS_USER_PLAN', 'NOT_CHANGE_ORG_WIDE_POLICIES', 'Boolean', 'false', 6);
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
