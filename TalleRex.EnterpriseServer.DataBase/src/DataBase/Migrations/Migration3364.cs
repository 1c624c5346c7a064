/*
 * Adds an index on AzureBackupsProtectedItems.ItemId so that queries filtering or joining on
 * ItemId can seek instead of scan.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3364, "#10810: [Dashboard] Optimize Azure Backup Dashboard Loading Time")]
public class Migration3364 : Migration
{
	public override void Up()
	{
		// The sys.indexes check by index name and table lets a rerun skip creation.
		Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IX_BAzureBackupsProtectedItems_ItemId' AND object_id = OBJECT_ID('dbo.AzureBackupsProtectedItems'))
BEGIN
	CREATE INDEX IX_BAzureBackupsProtectedItems_ItemId ON dbo.AzureBackupsProtectedItems (ItemId)
END
GO
");
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
