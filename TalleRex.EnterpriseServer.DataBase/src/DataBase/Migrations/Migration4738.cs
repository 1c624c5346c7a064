/*
 * Adds two nullable columns to AzureBackupsProtectedItemMicrosoft365Backups: a restore-point date
 * and time, and a restore-point count. COL_LENGTH returns NULL when a column is absent, so each
 * ALTER runs only if its column is missing. Existing rows get NULL in both columns.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(4738, "#13647. Add LastRestorePointDateTime and RestorePointCount to AzureBackupsProtectedItemMicrosoft365Backups")]
    public class Migration4738 : FluentMigrator.Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF COL_LENGTH('dbo.AzureBackupsProtectedItemMicrosoft365Backups', 'LastRestorePointDateTime') IS NULL
BEGIN
    ALTER TABLE [dbo].[AzureBackupsProtectedItemMicrosoft365Backups]
        ADD [LastRestorePointDateTime] [DATETIME] NULL;
END
GO

IF COL_LENGTH('dbo.AzureBackupsProtectedItemMicrosoft365Backups', 'RestorePointCount') IS NULL
BEGIN
    ALTER TABLE [dbo].[AzureBackupsProtectedItemMicrosoft365Backups]
        ADD [RestorePointCount] [INT] NULL;
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
