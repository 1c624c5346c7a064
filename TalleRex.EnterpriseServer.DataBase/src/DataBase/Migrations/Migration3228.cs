/*
 * Widens AzureLogAnalyticsWorkspaces.PrimaryKey from 256 to 512 characters and keeps it NOT NULL,
 * so existing values still fit.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3228, "#4766: Agent - Log Analytics in Device Setting - 2")]
	public class Migration3228 : Migration
	{

		public override void Up()
		{
			Execute.Sql(@"
ALTER TABLE AzureLogAnalyticsWorkspaces ALTER COLUMN [PrimaryKey] nvarchar(512) NOT NULL;
GO
");
		}

		public override void Down()
		{
		}
	}
}
