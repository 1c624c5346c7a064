/*
 * Adds a required integer RiskDetectionType column to the risk detection tickets table.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    // ReSharper disable once IdentifierTypo
    [Migration(4379, "[#12756]. Extend RiskDetectionTypeEntity")]
    public class Migration4379 : Migration
    {
        public override void Up()
        {
            // Because of NOT NULL DEFAULT 3, existing rows receive 3, and the column check makes
            // the step skip a column that already exists.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ConnectWiseRiskDetectionTickets' and COLUMN_NAME = 'RiskDetectionType')
BEGIN
	ALTER TABLE [dbo].[ConnectWiseRiskDetectionTickets] ADD RiskDetectionType int NOT NULL DEFAULT 3
END
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
