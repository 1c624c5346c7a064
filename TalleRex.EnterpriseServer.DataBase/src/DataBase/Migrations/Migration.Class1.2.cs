/*
 * Adds the Boolean parameter WINDOWS_IS_NOT_ACTIVATED to the SCHEDULE_TASK_DEVICES_REPORT schedule
 * task, with default 'false' and order 20; the IF NOT EXISTS guard makes a rerun insert nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration((long) Version._2217, "#1551. Add new parameter Windows Is Not Activated")]
    public class Migration2217 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DEVICES_REPORT' and ParameterID = 'WINDOWS_IS_NOT_ACTIVATED')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'WINDOWS_IS_NOT_ACTIVATED', 'Boolean', 'false', 20);
END
GO");
        }

        /// <summary>
        /// Down is empty, so rolling back this version leaves the parameter row in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
