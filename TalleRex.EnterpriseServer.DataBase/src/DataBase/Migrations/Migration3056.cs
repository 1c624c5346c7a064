/*
 * Adds two nullable columns to the SQL backup item table. Each column is added only when
 * sys.columns shows it missing, so the script can run more than once.
 */
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3056, "#2721: AzureBackups: SQL server - fix1")]
    public class Migration3056 : Migration
    {
        public override void Up()
        {
            // Because both columns are nullable, they can be added to a table that already has
            // rows, and those rows get NULL.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns 
        WHERE [name] = N'ShortTermRetentionDays' AND [object_id] = OBJECT_ID(N'AzureBackupsProtectedItemSqls'))
BEGIN
	ALTER TABLE [dbo].[AzureBackupsProtectedItemSqls] ADD [ShortTermRetentionDays] int NULL;
END
GO

IF NOT EXISTS(SELECT * FROM sys.columns 
        WHERE [name] = N'EarliestRestoreDate' AND [object_id] = OBJECT_ID(N'AzureBackupsProtectedItemSqls'))
BEGIN
	ALTER TABLE [dbo].[AzureBackupsProtectedItemSqls] ADD [EarliestRestoreDate] datetime NULL;
END
GO

");
        }

        public override void Down()
        {
        }
    }
}
