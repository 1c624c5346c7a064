/*
 * Adds an IS_EXCHANGE_GLOBAL_RULE Boolean parameter, with default 'false' at parameter order 3, to
 * the two Exchange Online mailbox-rule tasks that apply a rule to all mailboxes and remove it from
 * all.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2140L, "#1229.Exchange Online - Global rules. Update schedule task parameters.")]
    public class Migration2140 : Migration
    {
        public override void Up()
        {
            // The INSERTs name no columns, so the values must follow the table's column order. The
            // check for each task lets a rerun skip any task that already has the parameter.
            Execute.Sql(@"IF NOT EXISTS(SELECT 1 FROM ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL' AND ParameterID='IS_EXCHANGE_GLOBAL_RULE')
BEGIN
	INSERT INTO ScheduleTaskParameters
	VALUES('SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL','IS_EXCHANGE_GLOBAL_RULE','Boolean','false',3)
END
GO

IF NOT EXISTS(SELECT 1 FROM ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL' AND ParameterID='IS_EXCHANGE_GLOBAL_RULE')
BEGIN
	INSERT INTO ScheduleTaskParameters
	VALUES('SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL','IS_EXCHANGE_GLOBAL_RULE','Boolean','false',3)
END
GO");
        }

        public override void Down()
        {
        }
    }
}
