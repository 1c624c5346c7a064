/*
 * Adds a nullable uniqueidentifier AccessTokenGuid column to VerifiedIdPresentations, guarded by
 * an INFORMATION_SCHEMA check so that a rerun on a database already holding the column does
 * nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4827, "#13273. Verified ID + Face Check: correlate presentation rows to their AccessToken")]
    public class Migration4827 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'VerifiedIdPresentations' AND COLUMN_NAME = 'AccessTokenGuid')
BEGIN
	ALTER TABLE [dbo].[VerifiedIdPresentations] ADD [AccessTokenGuid] [uniqueidentifier] NULL
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
