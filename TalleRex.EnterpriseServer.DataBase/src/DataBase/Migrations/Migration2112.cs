/*
 * Reruns the per-account deduplication, then replaces AddOrganizationDeletedUser so the table
 * stays at one row per AccountID.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2112, "DeletedUsers remove duplicates 2")]
    public class Migration2112 : Migration
    {
        public override void Up()
        {
            // The procedure deletes any earlier row for the account before inserting, so recording
            // the same account twice keeps only the newer entry; @ID returns the new row's
            // identity from SCOPE_IDENTITY.
            Execute.Sql(@"
WITH CTE AS (
	SELECT *, ROW_NUMBER() 
	OVER (PARTITION BY [AccountID] ORDER BY [DeletedOn] DESC) AS RN
	FROM [ExchangeDeletedAccounts]
)
DELETE FROM CTE WHERE RN <> 1
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddOrganizationDeletedUser')
DROP PROCEDURE [dbo].[AddOrganizationDeletedUser]
GO

CREATE PROCEDURE [dbo].[AddOrganizationDeletedUser] 
(
	@ID int OUTPUT,
	@AccountID int,
	@OriginAT int,
	@DeletedOn datetime,
	@DeletedBy int
)
AS

DELETE FROM ExchangeDeletedAccounts
WHERE AccountID = @AccountID

INSERT INTO ExchangeDeletedAccounts
(
	AccountID,
	OriginAT,
	DeletedOn,
	DeletedBy
)
VALUES
(
	@AccountID,
	@OriginAT,
	@DeletedOn,
	@DeletedBy
)

SET @ID = SCOPE_IDENTITY()

RETURN
GO
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
