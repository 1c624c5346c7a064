using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [MigrationAttribute(4368, "#12683. ConnectWiseRiskDetectionTickets DB Migration")]
    public class Migration4368 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // This adds a Boolean parameter, DISABLE_SYNC_RISK_DETECTIONS, to the incidents sync
            // scheduled task, with a default of 'true' and a ParameterOrder of 18. The insert is
            // skipped when that TaskID and ParameterID pair already exists, so running the script
            // again adds no duplicate row.
            Execute.Sql(
            @"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' and ParameterID='DISABLE_SYNC_RISK_DETECTIONS')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'DISABLE_SYNC_RISK_DETECTIONS', 'Boolean', 'true', 18);
END
GO
        ");
        }

        public override void Down()
        {
        }
    }
}
