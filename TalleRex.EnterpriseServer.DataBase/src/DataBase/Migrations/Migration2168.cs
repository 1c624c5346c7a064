/*
 * Registers an ACCOUNT_ID parameter of type Int for the task
 * SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX. It inserts the parameter only when that task and
 * parameter pair is not already present, so rerunning the script adds no duplicate.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2168, "#1365: Archiving - size. Added AccountId Param.")]
    public class Migration2168 : Migration
    {
        public override void Up()
        {
            // The VALUES list has no column list, so it depends on the column order of
            // ScheduleTaskParameters.
            Execute.Sql(@"	--default paramters
	                DECLARE 
		                @TaskId nvarchar(100) = 'SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX',
		                @TaskParameter_AccountIdParamer nvarchar(100) = 'ACCOUNT_ID'

	                --insert new task parameters
	                IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = @TaskId AND ParameterID = @TaskParameter_AccountIdParamer)
	                BEGIN
		                INSERT INTO [dbo].[ScheduleTaskParameters]
		                VALUES(@TaskId, @TaskParameter_AccountIdParamer, 'Int', '', 9)
	                END");
        }

        public override void Down()
        {
        }
    }
}
