/*
 * Adds nullable integer columns DependOfId and ParentId to O365ResourceGroups. The existence check
 * tests only ParentId, so both columns are added together or skipped together.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4595, "#13345. Extend O365 Resource Groups management model")]

public class Migration4595 : Migration
{
	public override void Up()
	{
		Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'O365ResourceGroups' AND COLUMN_NAME='ParentId')
BEGIN
	ALTER TABLE [dbo].[O365ResourceGroups] ADD DependOfId int NULL;
	ALTER TABLE [dbo].[O365ResourceGroups] ADD ParentId int NULL;
END
GO

");
	}

	public override void Down()
	{
		throw new System.NotSupportedException();
	}
}
