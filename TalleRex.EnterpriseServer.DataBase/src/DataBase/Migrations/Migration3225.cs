using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3225, "#4766: Agent - Log Analytics in Device Setting - 1")]
	public class Migration3225 : Migration
	{

		public override void Up()
		{
			// Creates AzureLogAnalyticsWorkspaces, one row per named workspace with its
			// WorkspaceId and PrimaryKey. The foreign key ties ItemId to ServiceItems, so a row
			// cannot point to a missing item, and the script is skipped when the table exists.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureLogAnalyticsWorkspaces')
BEGIN
	CREATE TABLE [dbo].[AzureLogAnalyticsWorkspaces](
		[Id] int NOT NULL PRIMARY KEY IDENTITY(1,1),
		[ItemId] int NOT NULL,
		[Name] nvarchar(256) NOT NULL,
		[WorkspaceId] nvarchar(256) NOT NULL,
		[PrimaryKey] nvarchar(256) NOT NULL,
		FOREIGN KEY (ItemId) REFERENCES ServiceItems(ItemId)
	)
END
GO");
		}

		public override void Down()
		{
		}
	}
}
