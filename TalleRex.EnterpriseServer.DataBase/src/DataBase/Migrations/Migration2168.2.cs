/*
 * Adds an ACCOUNT_ID Int parameter to the Exchange Online mailbox export schedule task. Its
 * default value is empty and its parameter order is 9.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [MigrationAttribute(2168, "#1365: Archiving - size. Added AccountId Param.")]
    public class Migration2168 : Migration
    {
        public override void Up()
        {
            // The existence check keeps a rerun from inserting a second row. The INSERT has no
            // column list, so its values must follow the table's column order.
            Execute.Sql(
                @"	--default paramters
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
