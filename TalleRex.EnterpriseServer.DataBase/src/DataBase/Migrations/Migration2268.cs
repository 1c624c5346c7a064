/*
 * Widens the ExchangeDisclaimers.DisclaimerText column to nvarchar(MAX) and recreates the two
 * stored procedures that write it, so that their @DisclaimerText parameters match the new column
 * width. Up runs everything as a single SQL script, while Down leaves the database unchanged.
 */
namespace TalleRex.EnterpriseServer.Database.Migrations
{
	using FluentMigrator;
	/// <summary>
	/// FluentMigrator applies migrations in order of this number.
	/// </summary>
	[Migration(2268, "Exchange Disclaimers - Fix length to support Exchange max of 5000")]
	public class Migration2268 : FluentMigrator.Migration
	{

		public override void Up()
		{
			// GO splits the script into batches. Each procedure is dropped and then recreated
			// through sp_executesql, because CREATE PROCEDURE must stand alone in its batch and
			// cannot sit directly inside IF. The column change is skipped when the table is
			// absent.
			Execute.Sql(
@"--Update DisclaimerText column to match Exchange Disclaimer Text Limit in domains table
IF EXISTS (SELECT * FROM SYS.TABLES WHERE name = 'ExchangeDisclaimers')
ALTER TABLE [dbo].[ExchangeDisclaimers] ALTER COLUMN [DisclaimerText] [nvarchar](MAX) NULL; 
GO


IF EXISTS (SELECT * FROM SYS.OBJECTS WHERE type = 'P' AND name = 'AddExchangeDisclaimer')
DROP PROCEDURE AddExchangeDisclaimer
GO

IF  NOT EXISTS (SELECT * FROM sys.objects WHERE type_desc = N'SQL_STORED_PROCEDURE' AND name = N'AddExchangeDisclaimer')
BEGIN
EXEC sp_executesql N'CREATE PROCEDURE [dbo].[AddExchangeDisclaimer] 
(
	@ExchangeDisclaimerID int OUTPUT,
	@ItemID int,
	@DisclaimerName	nvarchar(300),
	@DisclaimerText	nvarchar(MAX)
)
AS

INSERT INTO ExchangeDisclaimers
(
	ItemID,
	DisclaimerName,
	DisclaimerText
)
VALUES
(
	@ItemID,
	@DisclaimerName,
	@DisclaimerText
)

SET @ExchangeDisclaimerID = SCOPE_IDENTITY()

RETURN'
END
GO


IF EXISTS (SELECT * FROM SYS.OBJECTS WHERE type = 'P' AND name = 'UpdateExchangeDisclaimer')
DROP PROCEDURE UpdateExchangeDisclaimer
GO

IF  NOT EXISTS (SELECT * FROM sys.objects WHERE type_desc = N'SQL_STORED_PROCEDURE' AND name = N'UpdateExchangeDisclaimer')
BEGIN
EXEC sp_executesql N' CREATE PROCEDURE [dbo].[UpdateExchangeDisclaimer] 
(
	@ExchangeDisclaimerID int,
	@DisclaimerName nvarchar(300),
	@DisclaimerText nvarchar(MAX)
)
AS

UPDATE ExchangeDisclaimers SET
	DisclaimerName = @DisclaimerName,
	DisclaimerText = @DisclaimerText

WHERE ExchangeDisclaimerId = @ExchangeDisclaimerID

RETURN'
END
GO
");
		}

		/// <summary>
		/// Because Down is empty, a rollback keeps the widened column and the recreated procedures.
		/// </summary>
		public override void Down()
		{
		}
	}
}
