/*
 * Migration 4367 adds a non-null bit column Closed with a default of 0, so existing rows become 0.
 * It also adds an index on UserId. Both steps run only when the column is missing, so the index is
 * never created without the column. The table from migration 4366 must already exist.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [MigrationAttribute(4367, "#12683. ConnectWiseRiskDetectionTickets table")]
    public class Migration4367 : FluentMigrator.Migration
    {
        public override void Up()
        {
            Execute.Sql(
            @"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ConnectWiseRiskDetectionTickets' and COLUMN_NAME = 'Closed')
BEGIN
	ALTER TABLE [dbo].[ConnectWiseRiskDetectionTickets] ADD [Closed] bit NOT NULL DEFAULT 0;

	CREATE INDEX [IX_ConnectWiseRiskDetectionTickets_UserId] ON [dbo].[ConnectWiseRiskDetectionTickets](UserId);
END
GO
        ");
        }

        public override void Down()
        {
        }
    }
}
