/*
 * Retires the standalone unsigned-drivers report task and folds it into the devices report as a
 * Boolean parameter; Up runs one multi-batch SQL script and Down can't roll it back.
 */
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [FluentMigrator.Migration(2086, "#1012 Detect Unsigned Drivers - fixes")]
    public class Migration2086 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // Rows tied to the old task ID go first (parameters, view configuration, schedules),
            // then the task itself, plus user 1's letter setting; the insert is guarded, so
            // rerunning never duplicates UNSIGNED_DRIVERS, which defaults to false at order 11.
            Execute.Sql(
@"
DELETE from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DEVICES_UNSIGNED_DRIVERS_REPORT';
GO
DELETE from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_DEVICES_UNSIGNED_DRIVERS_REPORT'
GO
DELETE from dbo.Schedule where TaskID='SCHEDULE_TASK_DEVICES_UNSIGNED_DRIVERS_REPORT'
GO
DELETE from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_DEVICES_UNSIGNED_DRIVERS_REPORT'
GO
DELETE from dbo.UserSettings where UserID=1 AND SettingsName='DevicesUnsignedDriversLetter'
GO
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DEVICES_REPORT' AND ParameterID='UNSIGNED_DRIVERS')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'UNSIGNED_DRIVERS', 'Boolean', 'false', 11);
END
GO
"
                );
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
