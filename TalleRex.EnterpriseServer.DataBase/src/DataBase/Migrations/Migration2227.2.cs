/*
 * Adds a per-organization-item table for user sync results and registers two extra parameters for
 * the scheduled user-sync task, each step guarded by an existence check so a rerun changes
 * nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2227, "#1668 Sync AAD Users")]
	public class Migration2227 : Migration
	{
		public override void Up()
		{
			// OrganizationItemId is the primary key, so each item keeps one sync row; both
			// parameter inserts hinge on the priority parameter alone.
			base.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureUsersSyncResult')
BEGIN
	CREATE TABLE [dbo].[AzureUsersSyncResult](
		[OrganizationItemId] int NOT NULL PRIMARY KEY,
		[TimeOfLastSync] datetime NOT NULL,
		[DeltaUrl] nvarchar(max) NOT NULL
	)
END
GO
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MOS_O365_USER_SYNC' AND ParameterID='AAD_USER_SYNC_PRIORITY')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MOS_O365_USER_SYNC', 'AAD_USER_SYNC_PRIORITY', 'Boolean', 'true', 12);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MOS_O365_USER_SYNC', 'ORGANIZATION_ITEM_ID', 'Int', '0', 13);
END
GO

");
		}

		public override void Down()
		{
			throw new System.NotImplementedException();
		}
	}
}
