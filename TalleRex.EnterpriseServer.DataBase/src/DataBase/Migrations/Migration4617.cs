/*
 * Registers an integer BILL_THRU_DAYS parameter for the SCHEDULE_TASK_ECOMMERCE_CHARGE scheduled
 * task and redefines AddEcTransaction so it can store an InvoiceDate. The procedure writes
 * EcTransactions.InvoiceDate, which migration 4615 adds, so that migration must already have run.
 */
using FluentMigrator;
using System.Linq;

// User Story 13706: Add BillThruDays support to Ecommerce Charge scheduled task (ConnectWise invoicing)

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4617, "#13706 User Story 13706: Add BillThruDays support to Ecommerce Charge scheduled task (ConnectWise invoicing)")]
	public class Migration4617 : Migration
	{
		public override void Up()
		{
			// Default '0' is added for the new parameter, and the insert is skipped when the
			// parameter already exists.
			Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_ECOMMERCE_CHARGE' AND ParameterID='BILL_THRU_DAYS')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ECOMMERCE_CHARGE', 'BILL_THRU_DAYS', 'Integer', '0', 1);
END
GO

ALTER PROCEDURE [dbo].[AddEcTransaction]
(
	@UserId int,
	@Amount decimal(18, 2),
	@TransactionType int,
	@PaymentProfileId int,
	@SubscriptionId int,
	@CreatedAt datetime,
	@StartBalance decimal(18, 2) = 0,
	@EndBalance decimal(18, 2) = 0,
	@Comment nvarchar(256),
	@CheckNumber nvarchar(255),
	@TransactionState int = 0,
	@InvoiceDate datetimeoffset = null
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	INSERT INTO EcTransactions (
	   [UserId]
      ,[Amount]
      ,[TransactionType]
      ,[PaymentProfileId]
      ,[SubscriptionId]
      ,[CreatedAt]
      ,[StartBalance]
      ,[EndBalance]
      ,[Comment]
      ,[CheckNumber]
	  ,[TransactionState]
	  ,[InvoiceDate]
    )
	VALUES (
		@UserId,
		@Amount,
		@TransactionType,
		@PaymentProfileId,
		@SubscriptionId,
		@CreatedAt,
		@StartBalance,
		@EndBalance,
		dbo.NewFieldEncrypt(@Comment),
		dbo.NewFieldEncrypt(@CheckNumber),
		@TransactionState,
		@InvoiceDate
	)

	DECLARE @Id int
	SET @Id = SCOPE_IDENTITY()
	EXEC CloseCYNEDEXKey
	SELECT @Id
END
GO
            ");
		}

		/// <summary>
		/// Makes no changes, so the parameter row and the new procedure body remain after a
		/// rollback.
		/// </summary>
		public override void Down()
		{
		}
	}
}
