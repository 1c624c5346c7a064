/*
 * Adds a SYNC_UNMATCHED_PRIMARY_EMAILS switch to the user sync scheduled task.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4281, "#12233 Add fixing unmatched Primary email addresses")]
    public class Migration4281 : Migration
    {
        public override void Up()
        {
            // The parameter is a Boolean with default 'false' and order 7. The NOT EXISTS check
            // skips the insert when SCHEDULE_TASK_MOS_O365_USER_SYNC already defines it.
            Execute.Sql(
@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MOS_O365_USER_SYNC' AND ParameterID='SYNC_UNMATCHED_PRIMARY_EMAILS')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MOS_O365_USER_SYNC', 'SYNC_UNMATCHED_PRIMARY_EMAILS', 'Boolean', 'false', 7);
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
