/*
 * Adds a nullable AzureObjectIdHash column and an index on it to ExchangeAccounts, fills the hash
 * for existing rows from the decrypted, lower-cased AzureObjectId, and recreates
 * dbo.UpdateExchangeAccountAzureObjectId so the id and its hash are written together.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4822, "Add AzureObjectIdHash to ExchangeAccounts for efficient risky-user filtering (#12914)")]
	public class Migration4822 : Migration
	{
		public override void Up()
		{
			// GO separates the column add from the index that names it and lets CREATE PROCEDURE
			// open its own batch. The backfill skips rows whose hash is already set, and the
			// INCLUDE list lets lookups by hash read those four columns from the index alone.
			// Callers that omit @AzureObjectIdHash set the stored hash to NULL.
			Execute.Sql(@"
IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE object_id = OBJECT_ID('dbo.ExchangeAccounts') AND name = 'AzureObjectIdHash')
BEGIN
    ALTER TABLE [dbo].[ExchangeAccounts]
        ADD [AzureObjectIdHash] VARBINARY(64) NULL
END
GO

IF NOT EXISTS(SELECT 1 FROM sys.indexes WHERE name = 'IX_ExchangeAccounts_AzureObjectIdHash' AND object_id = OBJECT_ID('dbo.ExchangeAccounts'))
BEGIN
    CREATE NONCLUSTERED INDEX [IX_ExchangeAccounts_AzureObjectIdHash]
    ON [dbo].[ExchangeAccounts] ([AzureObjectIdHash] ASC)
    INCLUDE ([AccountID], [ItemID], [IsO365Account], [O365WrongAccount])
END
GO

exec dbo.OpenCYNEDEXKey;
GO

UPDATE EA
SET AzureObjectIdHash = dbo.CYNEDEXHash(LOWER(dbo.CYNEDEXDecryptString(EA.AzureObjectId)))
FROM dbo.ExchangeAccounts EA
WHERE EA.AzureObjectId IS NOT NULL
  AND EA.AzureObjectIdHash IS NULL;
GO

exec dbo.CloseCYNEDEXKey;
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type_desc = N'SQL_STORED_PROCEDURE' AND name = N'UpdateExchangeAccountAzureObjectId')
    DROP PROCEDURE [dbo].[UpdateExchangeAccountAzureObjectId]
GO

CREATE PROCEDURE [dbo].[UpdateExchangeAccountAzureObjectId]
(
    @AccountID int,
    @AzureObjectId nvarchar(max),
    @AzureObjectIdHash varbinary(64) = NULL
)
AS

UPDATE ExchangeAccounts SET
    AzureObjectId = @AzureObjectId,
    AzureObjectIdHash = @AzureObjectIdHash
WHERE
    AccountID = @AccountID

RETURN
GO
");
		}

		public override void Down()
		{
		}
	}
}
