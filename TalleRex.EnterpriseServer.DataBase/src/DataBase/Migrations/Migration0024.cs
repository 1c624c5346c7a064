/*
 * Recreates GetEcTransactionsFromDate, which returns rows from EcTransactionsDecrypted with
 * CreatedAt at or after @FromDate. The bound is inclusive, so a row stamped exactly @FromDate is
 * returned.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(24, "New procedure GetEcTransactionsFromDate")]
    public class Migration0024 : Migration
    {
        public override void Up()
        {
            // OpenCYNEDEXKey runs before the view is read and CloseCYNEDEXKey after it. This is
            // the same bracket the other procedures put around their encrypt and decrypt calls.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEcTransactionsFromDate')
DROP PROCEDURE GetEcTransactionsFromDate
GO
CREATE PROCEDURE [dbo].[GetEcTransactionsFromDate]
(
	@FromDate datetime
)
AS
EXEC OpenCYNEDEXKey

SELECT [Id]
	  ,[UserId]
      ,[TransactionId]
      ,[Amount]
      ,[TransactionType]
      ,[PaymentProfileId]
      ,[SubscriptionId]
      ,[CreatedAt]
      ,[StartBalance]
      ,[EndBalance]
      ,[Comment]
      ,[CheckNumber]
FROM [dbo].[EcTransactionsDecrypted]
WHERE CreatedAt >= @FromDate

EXEC CloseCYNEDEXKey
RETURN
GO
");
        }

        public override void Down()
        {
        }
    }
}
