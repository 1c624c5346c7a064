#if NETCOREAPP
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    // Detect Unsigned Drivers - fixes
    [Migration(2086, "#1012 Detect Unsigned Drivers - fixes")]
    public class Migration2086 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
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
");
        }

        public override void Down()
        {
        }
    }
}
#endif
