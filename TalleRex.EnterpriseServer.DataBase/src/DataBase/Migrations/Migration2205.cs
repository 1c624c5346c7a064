/*
 * Adds a Boolean DEVICE_UNKNOWN_LOCATIONS parameter, defaulting to 'false' at order 12, to the
 * devices report scheduled task; the existence check skips the insert when it is already there, so
 * reruns add no duplicate.
 */
namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;

    [Migration(2205, "Add Device unknown locations parameter")]
    public class Migration2205 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DEVICES_REPORT' and ParameterID = 'DEVICE_UNKNOWN_LOCATIONS')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'DEVICE_UNKNOWN_LOCATIONS', 'Boolean', 'false', 12);
END
GO");
        }

		public override void Down()
		{
		}
	}
}
