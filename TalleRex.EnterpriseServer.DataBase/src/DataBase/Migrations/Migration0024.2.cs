/*
 * Migration 24 adds GetEcTransactionsFromDate, which returns rows from EcTransactionsDecrypted.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(24, "New procedure GetEcTransactionsFromDate")]
    public class Migration0024 : Migration
    {
        public override void Up()
        {
            // The select runs between OpenCYNEDEXKey and CloseCYNEDEXKey. The date bound is
            // inclusive, so a transaction created exactly at @FromDate is returned.
            Execute.Sql(
                @"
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
            throw new System.NotImplementedException();
        }
    }
}
