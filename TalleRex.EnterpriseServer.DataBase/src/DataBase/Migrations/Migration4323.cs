/*
 * Creates AzureBackupsProtectedItemAzureFileShares when it is absent, holding file-share backup
 * details for a protected item. Its primary key is also its foreign key to
 * AzureBackupsProtectedItems, so each protected item has at most one such row, and that row is
 * deleted along with the item.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4323, "#12534: Azure File Share Backup")]
    public class Migration4323 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureBackupsProtectedItemAzureFileShares')
BEGIN
	CREATE TABLE [dbo].[AzureBackupsProtectedItemAzureFileShares](
		[ProtectedItemId] int PRIMARY KEY NOT NULL,
		[LastBackupStatus] int NULL,
		[LastBackupTime] datetime NULL,
		[IsArchiveEnabled] bit NOT NULL,
		FOREIGN KEY (ProtectedItemId) REFERENCES AzureBackupsProtectedItems(Id) ON DELETE CASCADE
	)
END
GO
");
        }
        public override void Down()
        {
            throw new NotImplementedException();
        }

    }
}
