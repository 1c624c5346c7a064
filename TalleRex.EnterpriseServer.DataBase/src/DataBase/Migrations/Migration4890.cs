/*
 * Registers a scheduler task type for connector authentication health monitoring, with two
 * parameters, behind a check on its TaskID so a rerun inserts nothing.
 */
using FluentMigrator;
using System;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4890, "#15533 Connector authentication health monitor (ticket & Excel report)")]
    public class Migration4890 : Migration
    {
        public override void Up()
        {
            // NOTIFY_EMAIL defaults to an empty string and CREATE_CW_TICKET to 'false'. No
            // dbo.Schedule row is added here, so the task exists but does not run until it is
            // scheduled.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_CONNECTOR_AUTH_HEALTH_MONITOR')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES ('SCHEDULE_TASK_CONNECTOR_AUTH_HEALTH_MONITOR', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.ConnectorAuthHealthMonitorTask, TalleRex.EnterpriseServer.Code', 1);

    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_CONNECTOR_AUTH_HEALTH_MONITOR', 'NOTIFY_EMAIL', 'String', '', 1);

    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_CONNECTOR_AUTH_HEALTH_MONITOR', 'CREATE_CW_TICKET', 'Boolean', 'false', 2);
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
