/*
 * Registers one more parameter for a user-sync scheduled task: a Boolean with default 'true' at
 * ParameterOrder 18.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4470, "#13236: Change algorithm of syncing AD security group with Entra ID")]
    public class Migration4470 : Migration
    {
        public override void Up()
        {
            // Skipped when the task already has this parameter. Schedules of this task that store
            // no value of their own read 'true', because GetSchedule falls back to the parameter's
            // default.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MOS_O365_USER_SYNC' AND ParameterID='GROUP_AD_MASTER_SYNC_MODE')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MOS_O365_USER_SYNC', 'GROUP_AD_MASTER_SYNC_MODE', 'Boolean', 'true', 18);
END
GO
        ");
        }

        public override void Down()
        {
        }
    }
}
