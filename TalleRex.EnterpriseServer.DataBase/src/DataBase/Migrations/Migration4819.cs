/*
 * Registers the SCHEDULE_TASK_DEVICE_CONNECTION_ALERTS scheduler task, naming its implementing
 * type by assembly-qualified name, and gives it a START_DATE DateTime parameter with no default
 * value.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4819, "#13529: Device Connection Alerts - separate scheduler task")]
	public class Migration4819 : Migration
	{
		public override void Up()
		{
			// Each insert has its own existence guard and GO batch, so a rerun adds only what is
			// missing, and the parameter row is added after the task row it refers to.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_DEVICE_CONNECTION_ALERTS')
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES ('SCHEDULE_TASK_DEVICE_CONNECTION_ALERTS',
            'TalleRex.EnterpriseServer.Code.SchedulerTasks.DeviceConnectionAlertsTask, TalleRex.EnterpriseServer.Code',
            1);
GO
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_DEVICE_CONNECTION_ALERTS' AND ParameterID = 'START_DATE')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_DEVICE_CONNECTION_ALERTS', 'START_DATE', 'DateTime', NULL, 1);
GO");
		}

		public override void Down()
		{
		}
	}
}
