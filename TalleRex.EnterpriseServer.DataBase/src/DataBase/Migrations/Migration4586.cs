/*
 * Adds the ticket dashboard scheduled task together with its RECIPIENTS string parameter, which
 * has an empty default. Both inserts sit inside one existence check on the task ID.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4586, "Ticket Dashboard - Scheduled Task for Teams Notifications")]
    public class Migration4586 : Migration
    {
        public override void Up()
        {
            var taskId = "SCHEDULE_TASK_TICKET_DASHBOARD";
            var paramId = "RECIPIENTS";

            // Because the parameter insert shares the task's guard, an existing task row is left
            // as it is and no parameter row is added for it here.
            Execute.Sql($@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='{taskId}')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('{taskId}', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.TicketDashboardTask, TalleRex.EnterpriseServer.Code', 1)
	
	-- Add task parameters
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('{taskId}', '{paramId}', 'String', '', 1)
END
GO
                ");
        }

        public override void Down()
        {
            // No rollback needed
        }
    }
}
