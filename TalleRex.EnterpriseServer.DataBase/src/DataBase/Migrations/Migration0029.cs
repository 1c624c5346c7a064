/*
 * Adds SUBJECT and ADDITIONAL_TEXT string parameters, with empty defaults and orders 13 and 14, to
 * the devices report scheduled task.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(29, "Devices Report Add Subject and Message parameters")]
public class Migration0029 : Migration
{
    public override void Up()
    {
        // Each insert has its own existence check on the task and parameter pair, so a parameter
        // already present is left as it is and rerunning the script adds nothing.
        Execute.Sql(@"IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DEVICES_REPORT' and ParameterID='SUBJECT')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'SUBJECT', 'String', '', 13);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DEVICES_REPORT' and ParameterID='ADDITIONAL_TEXT')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'ADDITIONAL_TEXT', 'String', '', 14);
            END
            GO
");
    }

    public override void Down()
    {
    }
}
