/*
 * Adds an INT parameter with default 250, fifth in order, to the cloud files checkup task, but
 * only when the task lacks it.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3038, "#2286. New task field and check for Directory exceeding number of characters")]
	public class Migration3038 : Migration
	{
		public override void Up()
		{
			// A rerun finds the existing row and inserts nothing.
			Execute.Sql(
@"IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CLOUD_FILES_CHECKUP_REPORT' AND ParameterID='MAX_DEFINED_LENGTH')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CLOUD_FILES_CHECKUP_REPORT', 'MAX_DEFINED_LENGTH', 'INT', '250', 5);
END
GO
");
		}

		public override void Down()
		{
		}
	}
}
