/*
 * Registers the scheduler task SCHEDULE_TASK_ADD_MANAGER_TO_EMPTY_DISTRIBUTION_LISTS, bound to the
 * EmptyDistributionListsAddManagerTask type with RoleID 1, together with a String
 * EMAIL_ADDRESS_TO_NOTIFY parameter and a Boolean TEST_MODE parameter that defaults to 'true'.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4195, "#9909: Automated Manager Membership and Notification for Empty Distribution Groups")]
    public class Migration4195 : Migration
    {
        public override void Up()
        {
            // All three inserts sit inside one IF NOT EXISTS on the task id, so a rerun adds
            // nothing and parameter rows never appear without their task row; ParameterOrder 1 and
            // 2 fix their sequence.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_ADD_MANAGER_TO_EMPTY_DISTRIBUTION_LISTS')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_ADD_MANAGER_TO_EMPTY_DISTRIBUTION_LISTS', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.EmptyDistributionListsAddManagerTask, TalleRex.EnterpriseServer.Code', 1);
	
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ADD_MANAGER_TO_EMPTY_DISTRIBUTION_LISTS', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 1);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ADD_MANAGER_TO_EMPTY_DISTRIBUTION_LISTS', 'TEST_MODE', 'Boolean', 'true', 2);
END
GO

        ");
        }

        public override void Down()
        {
        }
    }
}
