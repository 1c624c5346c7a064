/*
 * Adds the EMAIL_ADDRESS_TO_NOTIFY string parameter, with no default and order 1, to the
 * SCHEDULE_TASK_GENERATE_MISSING_MANAGERS schedule task.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2223, "#1605. Add GenerateMissingManagersTask Email parameter")]
    public class Migration2223 : Migration
    {
        public override void Up()
        {
            // The guard looks for any parameter of the task, not just this one, so a task that
            // already has some parameter gets no insert.
            const string sql = @"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_GENERATE_MISSING_MANAGERS')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_GENERATE_MISSING_MANAGERS', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', NULL, 1);
END
GO";
            Execute.Sql(sql);
        }

        public override void Down()
        {
        }
    }
}
