/*
 * Registers the SCHEDULE_TASK_DEVICE_DIAGNOSIS_TICKET_STATUS scheduled task and its MAX_TICKETS
 * integer parameter, with a default of 200.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4950, "#16865 Register the device diagnosis ticket status scheduled task")]
	public class Migration4950 : Migration
	{
		public override void Up()
		{
			// Each insert has its own existence check, so a rerun adds only what is missing.
			// TaskType is written as a type name followed by its assembly name, and DefaultValue
			// is stored as the text '200'.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_DEVICE_DIAGNOSIS_TICKET_STATUS')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES ('SCHEDULE_TASK_DEVICE_DIAGNOSIS_TICKET_STATUS', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.DeviceDiagnosisTicketStatusTask, TalleRex.EnterpriseServer.Code', 1);
END
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_DEVICE_DIAGNOSIS_TICKET_STATUS' AND ParameterID = 'MAX_TICKETS')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_DEVICE_DIAGNOSIS_TICKET_STATUS', 'MAX_TICKETS', 'Integer', '200', 1);
END
GO
");
		}

		public override void Down() => throw new NotImplementedException();
	}
}
