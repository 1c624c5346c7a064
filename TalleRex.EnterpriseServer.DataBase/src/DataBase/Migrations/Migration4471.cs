/*
 * Adds a DeltaIsFailed bit column to the sync result table when it is missing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4471, "#13034: Reset Azure AD Sync When Delta Link Expires")]
    public class Migration4471 : Migration
    {
        public override void Up()
        {
            // Because the column is NOT NULL with a default of 0, every existing row gets 0 when
            // the column is added.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'AzureUsersSyncResult' and COLUMN_NAME = 'DeltaIsFailed')
BEGIN
	ALTER TABLE [dbo].[AzureUsersSyncResult] ADD DeltaIsFailed bit NOT NULL DEFAULT 0;
END
GO
        ");
        }

        public override void Down()
        {
        }
    }
}
