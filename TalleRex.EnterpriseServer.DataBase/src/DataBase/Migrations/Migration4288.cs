/*
 * Registers two Boolean parameters for the delete-user scheduled task, both defaulting to false,
 * at parameter orders 20 and 21.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4288, "#11727, Archiving mailboxes")]
    public class Migration4288 : Migration
    {
        public override void Up()
        {
            // Only the MAILBOX_ARCHIVING_FROM_SCRATCH row is checked: if it exists, neither insert
            // runs, so on a rerun the pair is added together or not at all.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DELETE_USER' AND ParameterID='MAILBOX_ARCHIVING_FROM_SCRATCH')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_DELETE_USER', 'MAILBOX_ARCHIVING_FROM_SCRATCH', 'Boolean', 'false', 20);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_DELETE_USER', 'ARCHIVE_MAILBOX_ARCHIVING_FROM_SCRATCH', 'Boolean', 'false', 21);
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
