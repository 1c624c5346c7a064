/*
 * Registers an ONLINE_EMAIL_FORWARDINGS_XML parameter of type String, with no default and order 9,
 * for the SCHEDULE_TASK_DELETE_USER scheduled task.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2106, "Forward emails on User delete")]
    public class Migration2106 : Migration
    {
        public override void Up()
        {
            // The NOT EXISTS check matches on both task and parameter IDs, so a rerun adds no
            // duplicate row.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DELETE_USER' and ParameterID = 'ONLINE_EMAIL_FORWARDINGS_XML')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_DELETE_USER', 'ONLINE_EMAIL_FORWARDINGS_XML', 'String', NULL, 9);
END
            ");
        }

        public override void Down()
        {
        }
    }
}
