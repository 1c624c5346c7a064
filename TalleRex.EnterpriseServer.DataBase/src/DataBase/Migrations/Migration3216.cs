/*
 * Registers an Int parameter USER_FOR_NOTIFY_ID, default 0 and order 1, for the New Commerce
 * migration scheduled task.
 */
using System.Linq;
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3216, "Change notified user for New Commerce migration task (#4533)")]
	public class Migration3216 : Migration
	{
		public override void Up()
		{
			// The IF NOT EXISTS guard keeps a repeated run from inserting a duplicate parameter
			// row.
			Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_NEW_COMMERCE_MIGRATION' AND ParameterID='USER_FOR_NOTIFY_ID')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_NEW_COMMERCE_MIGRATION', 'USER_FOR_NOTIFY_ID', 'Int', '0', 1);
END
GO
");
		}

		public override void Down()
        {
        }
    }
}
