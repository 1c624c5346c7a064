/*
 * Adds an Int parameter RUN_USER_ID, with no default value and order 2, to the Azure plan
 * transition scheduled task.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2278, "Transition to Azure plan task Email")]
	public class Migration2278 : Migration
    {
        public override void Up()
        {
            // The NOT EXISTS guard keeps a rerun from inserting a second row for the same task and
            // parameter.
            this.Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_TRANSITION_TO_AZURE_PLAN' AND ParameterID='RUN_USER_ID')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_TRANSITION_TO_AZURE_PLAN', 'RUN_USER_ID', 'Int', NULL, 2);
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
