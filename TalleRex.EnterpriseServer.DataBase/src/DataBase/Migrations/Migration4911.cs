/*
 * Adds three nullable datetime2(7) sign-in timestamp columns to AzureApplicationTenantLink.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{

    [Migration(4911, "#14764. Persist the overall / delegated-client / app-authentication service-principal sign-in timestamps on AzureApplicationTenantLink.")]
    public class Migration4911 : Migration
    {
        public override void Up()
        {
            // Each column is checked in INFORMATION_SCHEMA.COLUMNS and added in its own
            // GO-separated batch, so a rerun or a partial earlier run adds only the columns still
            // missing. Existing rows read NULL in all three until something writes them.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'AzureApplicationTenantLink' AND COLUMN_NAME = 'LastSignInOverallDateUtc')
BEGIN
	ALTER TABLE [dbo].[AzureApplicationTenantLink] ADD [LastSignInOverallDateUtc] [datetime2](7) NULL
END
GO

IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'AzureApplicationTenantLink' AND COLUMN_NAME = 'LastSignInDelegatedDateUtc')
BEGIN
	ALTER TABLE [dbo].[AzureApplicationTenantLink] ADD [LastSignInDelegatedDateUtc] [datetime2](7) NULL
END
GO

IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'AzureApplicationTenantLink' AND COLUMN_NAME = 'LastSignInAppAuthDateUtc')
BEGIN
	ALTER TABLE [dbo].[AzureApplicationTenantLink] ADD [LastSignInAppAuthDateUtc] [datetime2](7) NULL
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
