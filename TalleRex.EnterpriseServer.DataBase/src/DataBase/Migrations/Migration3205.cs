using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Moves the import task to the type in the TalleRex.EnterpriseServer.Code assembly, and only
	/// when it still names the old assembly.
	/// </summary>
	[Migration(3205, "Fix bug in Azure: Import New Commerce Offers task #4245")]
	public class Migration3205 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"
IF EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_IMPORT_NEW_COMMERCE_OFFERS' and TaskType='TalleRex.EnterpriseServer.Code.SchedulerTasks.ImportNewCommerceOffersTask, TalleRex.CoreEnterpriseServer.Code')
BEGIN
	UPDATE dbo.ScheduleTasks SET TaskType='TalleRex.EnterpriseServer.Code.SchedulerTasks.ImportNewCommerceOffersTask, TalleRex.EnterpriseServer.Code'
	WHERE TaskID='SCHEDULE_TASK_IMPORT_NEW_COMMERCE_OFFERS'
END
GO
");
		}

		/// <summary>
		/// Down is empty, so the type change stays after a rollback.
		/// </summary>
		public override void Down()
		{
		}
	}
}
