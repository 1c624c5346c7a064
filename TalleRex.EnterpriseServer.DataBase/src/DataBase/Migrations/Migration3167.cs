using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3167, "#4058: Devices: TPM - fix1")]
    public class Migration3167 : Migration
    {
        public override void Up()
        {
            // The check on both TaskID and ParameterID means a rerun inserts nothing. The new row
            // gets ParameterOrder 21.
            Execute.Sql(@"IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DEVICES_REPORT' and ParameterID='HIDE_TPM')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'HIDE_TPM', 'Boolean', 'false', 21);
            END
            GO");
        }
        public override void Down()
        {
        }
    }
}
