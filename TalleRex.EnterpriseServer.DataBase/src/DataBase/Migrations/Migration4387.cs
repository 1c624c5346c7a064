/*
 * Adds a non-null UserIsRisky bit that defaults to 1 to the risk detection tickets table, then
 * recomputes it from Closed. Open tickets (Closed = 0) get 1 and all others get 0.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration( 4387, "[#12756] Tracking Risky Users in Control Panel" )]
public class Migration4387 : Migration
{
	public override void Up()
	{
		// The GO puts the UPDATE in a later batch, since a batch referring to a column added in
		// that same batch fails to compile.
		Execute.Sql( @"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ConnectWiseRiskDetectionTickets' and COLUMN_NAME = 'UserIsRisky')
BEGIN
	ALTER TABLE [dbo].[ConnectWiseRiskDetectionTickets] ADD UserIsRisky bit NOT NULL DEFAULT 1
END
GO

UPDATE [ConnectWiseRiskDetectionTickets] set UserIsRisky = (CASE WHEN [Closed] = 0 THEN 1 ELSE 0 END)
GO
" );
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
