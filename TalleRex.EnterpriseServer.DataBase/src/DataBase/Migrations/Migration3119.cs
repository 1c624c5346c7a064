/*
 * Adds a Boolean INCLUDE_ALL_CUSTOMERS parameter, defaulting to 'false', to the empty distribution
 * lists report task; the NOT EXISTS check keeps a rerun from inserting a duplicate row.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3119, "#3314: Empty Distribution List Scheduler - New option to include all customers.")]
	public class Migration3119 : Migration
	{
		public override void Up()
		{
			Execute.Sql(
@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_EMPTY_DISTRIBUTION_LISTS_REPORT' AND ParameterID = 'INCLUDE_ALL_CUSTOMERS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_EMPTY_DISTRIBUTION_LISTS_REPORT', 'INCLUDE_ALL_CUSTOMERS', 'Boolean', 'false', 2)
END
GO"
			);
		}

		public override void Down()
		{
		}
	}
}
