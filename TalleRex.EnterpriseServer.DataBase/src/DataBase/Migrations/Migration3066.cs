/*
 * Brings the database to version 3066 by registering a scheduled task row for checking ACH payment
 * status and creating a procedure that reads every decrypted payment profile.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3066, "#498. Check ACH Payments state task")]
	public class Migration3066 : Migration
	{
		public override void Up()
		{
			// The IF NOT EXISTS guard keeps a single row per TaskID on reruns.
			// GetEcPaymentProfilesAll has no UserId or ArchivedAt filter, so it returns archived
			// profiles and all users' profiles.
			Execute.Sql(
				@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_ECOMMERCE_CHECK_ACH_PAYMENTS_STATUS')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_ECOMMERCE_CHECK_ACH_PAYMENTS_STATUS', 'TalleRex.EnterpriseServer.CheckACHPaymentsStatusTask, TalleRex.EnterpriseServer.Code', 1);
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEcPaymentProfilesAll')
DROP PROCEDURE GetEcPaymentProfilesAll
GO

CREATE PROCEDURE [dbo].[GetEcPaymentProfilesAll]
AS
EXEC OpenCYNEDEXKey

SELECT [UserId]
      ,[CustomerPaymentProfileId]
      ,[CustomerType]
      ,[ProfileType]
      ,[FirstName]
      ,[LastName]
      ,[Company]
      ,[Address]
      ,[City]
      ,[State]
      ,[Zip]
      ,[Country]
      ,[Phone]
      ,[Fax]
      ,[CardNumber]
      ,[ExpirationDateYear]
      ,[ExpirationDateMonth]
      ,[CardCode]
      ,[NameOnAccount]
      ,[AccountType]
      ,[AbaRoutingNumber]
      ,[AccountNumber]
      ,[BankName]
      ,[ArchivedAt]
      ,[Id]
      ,[CreditAccountName]
FROM [dbo].[EcPaymentProfilesDecrypted]

EXEC CloseCYNEDEXKey
RETURN
GO
"
				);
		}

		public override void Down()
		{
		}
	}
}
