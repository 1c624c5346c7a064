/*
 * Adds one Boolean parameter, WINDOWS11_COMPATIBLE, defaulting to 'false', to the
 * SCHEDULE_TASK_DEVICES_REPORT scheduled task. The NOT EXISTS guard means a database that already
 * has the row is left unchanged.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4514, "#12522, [Scheduled Tasks >  \"Device Report\" Scheduled Task] Add \"Unmanaged Devices\" tab into report")]
	public class Migration4514 : Migration
	{
		public override void Up()
		{
			// ParameterOrder 30 sets the parameter's place in the task's list; version 4524 puts
			// NOT_ESCALATE_AFTER_HOURS for this same task at 31.
			Execute.Sql(@"IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_DEVICES_REPORT' AND ParameterID='WINDOWS11_COMPATIBLE')
                BEGIN
	                INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	                VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'WINDOWS11_COMPATIBLE', 'Boolean', 'false', 30);
                END                               
            GO");
		}

		public override void Down()
		{
		}
	}
}
