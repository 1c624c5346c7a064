/*
 * Adds a nullable TicketPriority column of up to 64 Unicode characters to the risk detection
 * tickets table; existing rows start as NULL.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4391, "[#12756] Tracking Risky Users in Control Panel")]
    public class Migration4391 : Migration
    {
        public override void Up()
        {
            // The information_schema check skips the ALTER when the column is already there, so
            // running the step again does not fail.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ConnectWiseRiskDetectionTickets' and COLUMN_NAME = 'TicketPriority')
BEGIN
	ALTER TABLE [dbo].[ConnectWiseRiskDetectionTickets] ADD TicketPriority nvarchar(64)
END
GO
");
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
