/*
 * Adds two nullable columns to AzureBackupsProtectedItemAzureFileShares, a DATETIME
 * RecoveryPointOldest and an INT RecoveryPointTotal, and Down drops them again. Each change is
 * guarded by a sys.columns lookup on the table's object id. Up therefore skips columns that exist,
 * and Down skips columns that are gone.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4989, "#13647: Azure File Share - oldest recovery point and recovery point count")]
    public class Migration4989 : Migration
    {
        public override void Up()
        {
            // Both ALTERs share one batch without GO, which works because nothing later in the
            // batch refers to the added columns.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns
               WHERE [object_id] = OBJECT_ID(N'[dbo].[AzureBackupsProtectedItemAzureFileShares]')
                 AND [name] = N'RecoveryPointOldest')
BEGIN
    ALTER TABLE [dbo].[AzureBackupsProtectedItemAzureFileShares]
        ADD [RecoveryPointOldest] DATETIME NULL
END

IF NOT EXISTS (SELECT * FROM sys.columns
               WHERE [object_id] = OBJECT_ID(N'[dbo].[AzureBackupsProtectedItemAzureFileShares]')
                 AND [name] = N'RecoveryPointTotal')
BEGIN
    ALTER TABLE [dbo].[AzureBackupsProtectedItemAzureFileShares]
        ADD [RecoveryPointTotal] INT NULL
END
");
        }

        public override void Down()
        {
            // Columns are dropped in the reverse order of their addition.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.columns
           WHERE [object_id] = OBJECT_ID(N'[dbo].[AzureBackupsProtectedItemAzureFileShares]')
             AND [name] = N'RecoveryPointTotal')
BEGIN
    ALTER TABLE [dbo].[AzureBackupsProtectedItemAzureFileShares]
        DROP COLUMN [RecoveryPointTotal]
END

IF EXISTS (SELECT * FROM sys.columns
           WHERE [object_id] = OBJECT_ID(N'[dbo].[AzureBackupsProtectedItemAzureFileShares]')
             AND [name] = N'RecoveryPointOldest')
BEGIN
    ALTER TABLE [dbo].[AzureBackupsProtectedItemAzureFileShares]
        DROP COLUMN [RecoveryPointOldest]
END
");
        }
    }
}
