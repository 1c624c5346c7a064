/*
 * Adds a nullable uniqueidentifier column AzureObjectId to OrganizationLocations. It also
 * registers a Boolean SYNC_ADMINISTRTIVE_UNITS parameter, with default 'false' and order 14, for
 * the SCHEDULE_TASK_MOS_O365_USER_SYNC task. Each step first checks whether its change already
 * exists, so running the script again leaves everything unchanged.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3096, "#3103: Administrative Units management")]
	public class Migration3096 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'OrganizationLocations' AND COLUMN_NAME='AzureObjectId')
BEGIN
	ALTER TABLE OrganizationLocations ADD AzureObjectId uniqueidentifier NULL
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MOS_O365_USER_SYNC' and ParameterID='SYNC_ADMINISTRTIVE_UNITS')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MOS_O365_USER_SYNC', 'SYNC_ADMINISTRTIVE_UNITS', 'Boolean', 'false', 14);
END
GO

");
		}

		public override void Down()
		{
		}
	}
}
