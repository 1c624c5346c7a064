/*
 * Removes the RiskDetectionType column from the risk detection tickets table when it is present;
 * rolling back is refused.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration( 4382, "[#12756] Tracking Risky Users in Control Panel" )]
public class Migration4382 : Migration
{
	public override void Up()
	{
		// SQL Server won't drop a column that still has a default constraint, and that
		// constraint's name is generated, so it is looked up by table and column id and dropped
		// through dynamic SQL first.
		Execute.Sql( @"
IF EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ConnectWiseRiskDetectionTickets' and COLUMN_NAME = 'RiskDetectionType')
BEGIN
	DECLARE @ConstraintName nvarchar(200)
	SELECT @ConstraintName = Name FROM SYS.DEFAULT_CONSTRAINTS
	WHERE PARENT_OBJECT_ID = OBJECT_ID('ConnectWiseRiskDetectionTickets')
	AND PARENT_COLUMN_ID = (SELECT column_id FROM sys.columns
							WHERE NAME = N'RiskDetectionType'
							AND object_id = OBJECT_ID(N'ConnectWiseRiskDetectionTickets'))
	IF @ConstraintName IS NOT NULL
		EXEC('ALTER TABLE ConnectWiseRiskDetectionTickets DROP CONSTRAINT ' + @ConstraintName)

	ALTER TABLE [dbo].[ConnectWiseRiskDetectionTickets] DROP COLUMN RiskDetectionType
END
GO

" );
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
