/*
 * Registers three string parameters for the scheduled task SCHEDULE_TASK_QMTH_PROGRAM_REPORT:
 * OFFICE_APP_REGEX, PROJECT_APP_REGEX and VISIO_APP_REGEX. Each one gets a default regular
 * expression.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2048, "QMTH Report Task")]
    public class Migration2048 : Migration
    {
        public override void Up()
        {
            // Each insert runs only when the task has no row for that parameter yet, so rerunning
            // the script leaves existing values alone. All three parameters take ParameterOrder 2.
            // A default such as '^Word.*|^Excel.*' matches any value that starts with Word or with
            // Excel.
            this.Execute.Sql(@"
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

        /// <summary>
        /// Down throws, so this migration cannot be rolled back.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
