/*
 * Adds three columns to the Azure backup tables, then moves SQL retention values from
 * ShortTermRetentionDays into the new RetentionDays column and drops the old one. Each batch first
 * checks sys.columns, so running it again skips work already done.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3058, "#2721: AzureBackups: SQL server - fix2")]
	public class Migration3058: Migration
    {
		public override void Up()
		{
			// The GO batches run in order, so RetentionDays exists before the UPDATE copies into
			// it, and the copy finishes before the old column is dropped. Existing rows get 0 for
			// Status and 28 for MinSqlRetentionDaysCount from the defaults.
			Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns 
        WHERE [name] = N'Status' AND [object_id] = OBJECT_ID(N'AzureBackupsProtectedItemSqls'))
BEGIN
	ALTER TABLE [dbo].[AzureBackupsProtectedItemSqls] ADD [Status] int NOT NULL DEFAULT(0);
END
GO
IF NOT EXISTS(SELECT * FROM sys.columns 
        WHERE [name] = N'MinSqlRetentionDaysCount' AND [object_id] = OBJECT_ID(N'AzureBackupsProtectedItems'))
BEGIN
	ALTER TABLE [dbo].[AzureBackupsProtectedItems] ADD [MinSqlRetentionDaysCount] int NOT NULL DEFAULT(28);
END
GO
IF NOT EXISTS(SELECT * FROM sys.columns 
        WHERE [name] = N'RetentionDays' AND [object_id] = OBJECT_ID(N'AzureBackupsProtectedItemSqls'))
BEGIN
	ALTER TABLE [dbo].[AzureBackupsProtectedItemSqls] ADD [RetentionDays] int NULL;
END
GO

IF EXISTS(SELECT * FROM sys.columns 
        WHERE [name] = N'ShortTermRetentionDays' AND [object_id] = OBJECT_ID(N'AzureBackupsProtectedItemSqls'))
BEGIN
	UPDATE AzureBackupsProtectedItemSqls SET RetentionDays=ShortTermRetentionDays;
END
GO
IF EXISTS(SELECT * FROM sys.columns 
        WHERE [name] = N'ShortTermRetentionDays' AND [object_id] = OBJECT_ID(N'AzureBackupsProtectedItemSqls'))
BEGIN
	ALTER TABLE AzureBackupsProtectedItemSqls DROP COLUMN ShortTermRetentionDays;
END
GO
");
		}

		public override void Down() { }
	}
}
