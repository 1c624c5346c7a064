/*
 * Adjusts AzureBackupsProtectedItems in place by adding MaxDiskLastSeenDaysCount and dropping
 * MinCopiesCount. Each change runs only when a sys.columns check shows it is still needed.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3048, "#1903: Azure Backups - fixes4")]
    public class Migration3048 : Migration
    {
        public override void Up()
        {
            // DEFAULT 10 is what lets a NOT NULL column be added to a table that already has rows;
            // every existing row receives 10.
            Execute.Sql(
$@"IF NOT EXISTS(SELECT * FROM sys.columns 
        WHERE [name] = N'MaxDiskLastSeenDaysCount' AND [object_id] = OBJECT_ID(N'AzureBackupsProtectedItems'))
BEGIN
	ALTER TABLE [dbo].[AzureBackupsProtectedItems] ADD [MaxDiskLastSeenDaysCount] int NOT NULL DEFAULT 10;
END
GO
IF EXISTS(SELECT * FROM sys.columns 
        WHERE [name] = N'MinCopiesCount' AND [object_id] = OBJECT_ID(N'AzureBackupsProtectedItems'))
BEGIN
	ALTER TABLE [dbo].[AzureBackupsProtectedItems] DROP COLUMN [MinCopiesCount];
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
