/*
 * Registers SCHEDULE_TASK_CHANGE_USER_STATUS, bound by type name to UserStatusChangeTask with
 * RoleID 1. It also adds the Int parameters USER_ID and USER_STATUS, both defaulting to '0' and
 * both given ParameterOrder 1.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4536, "#13167 Update User Status One Time Task")]
    public class Migration4536 : Migration
    {
        public override void Up()
        {
            // The parameter inserts share the task's guard. If the task row already exists, they
            // are skipped even when the parameters are absent.
            Execute.Sql(@"
		IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_CHANGE_USER_STATUS')
		BEGIN
			INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
			VALUES ('SCHEDULE_TASK_CHANGE_USER_STATUS', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.UserStatusChangeTask, TalleRex.EnterpriseServer.Code', 1);

			INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
			VALUES ('SCHEDULE_TASK_CHANGE_USER_STATUS', 'USER_ID', 'Int', '0', 1);

			INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
			VALUES ('SCHEDULE_TASK_CHANGE_USER_STATUS', 'USER_STATUS', 'Int', '0', 1);
		END
		GO
		");
        }

        public override void Down()
        {
        }
    }
}
