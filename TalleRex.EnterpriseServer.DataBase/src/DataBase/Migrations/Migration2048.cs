/*
 * Adds three string parameters to the QMTH program report schedule task, each holding a regular
 * expression over application names. Each parameter is added only when the task does not already
 * have it.
 */
using FluentMigrator;
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2048, "QMTH Report Task")]
    public class Migration2048 : Migration
    {
        public override void Up()
        {
            // Each insert is guarded on TaskID and ParameterID, so reruns add no duplicates and
            // keep any value already stored. All three rows use ParameterOrder 2. The defaults
            // match names that begin with Word or Excel, with Project, and with Visio.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_QMTH_PROGRAM_REPORT' and ParameterID = 'OFFICE_APP_REGEX')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_QMTH_PROGRAM_REPORT', 'OFFICE_APP_REGEX', 'String', '^Word.*|^Excel.*', 2);
END
GO
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_QMTH_PROGRAM_REPORT' and ParameterID = 'PROJECT_APP_REGEX')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_QMTH_PROGRAM_REPORT', 'PROJECT_APP_REGEX', 'String', '^Project.*', 2);
END
GO
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_QMTH_PROGRAM_REPORT' and ParameterID = 'VISIO_APP_REGEX')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_QMTH_PROGRAM_REPORT', 'VISIO_APP_REGEX', 'String', '^Visio.*', 2);
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
