/*
 * Deletes the MAILBOX_READ_WAY parameter row of the SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX
 * task. The IF EXISTS guard lets the script run on a database where the row is already gone.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4040, "#10594: Remove mailbox read method selection")]
    public class Migration4040 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX' AND ParameterID='MAILBOX_READ_WAY')
BEGIN
	delete from dbo.ScheduleTaskParameters 
	where TaskID='SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX' AND ParameterID='MAILBOX_READ_WAY';
END
GO
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
