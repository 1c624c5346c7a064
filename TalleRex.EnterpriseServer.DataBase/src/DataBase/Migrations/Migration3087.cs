/*
 * Adds a Boolean TEST_MODE parameter to the SCHEDULE_TASK_REMOVE_ARCHIVES schedule task, with
 * default 'true' at parameter order 4.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3087, "Add Test mode for Clearing Users Archives task #3077")]
    public class Migration3087 : Migration
    {
        public override void Up()
        {
			// The IF NOT EXISTS guard keeps a rerun from inserting a second TEST_MODE row.
			Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_REMOVE_ARCHIVES' 
	and ParameterID='TEST_MODE')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_REMOVE_ARCHIVES', 'TEST_MODE', 'Boolean', 'true', 4);
END
GO
");
        }

		public override void Down()
		{
		}
	}
}
