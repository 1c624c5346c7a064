/*
 * Widens EcInvoiceItems.TaxCode from 10 to 15 characters and redefines AddEcInvoiceItem so its
 * @TaxCode parameter matches the new width. The column is changed only when its current length is
 * exactly 10, so any other width is left as it is.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4107, "ECommerce: fix errors with data precision")]
public class Migration4107 : Migration
{
	public override void Up()
	{
		// GO splits the script into batches, which ALTER PROCEDURE needs because it must start its
		// own batch. The procedure still wraps the insert between OpenCYNEDEXKey and
		// CloseCYNEDEXKey and returns the new row's SCOPE_IDENTITY as a one-row result.
		Execute.Sql(@"
IF EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'EcInvoiceItems' AND COLUMN_NAME='TaxCode' AND CHARACTER_MAXIMUM_LENGTH=10)
BEGIN
	ALTER TABLE EcInvoiceItems ALTER COLUMN TaxCode nvarchar(15)
END
GO

ALTER PROCEDURE [dbo].[AddEcInvoiceItem]
(
		@UserId int,
		@InvoiceId int,
		@TransactionId int,
		@Quantity int,
		@Name nvarchar(256),
		@Description nvarchar(512),
		@Amount decimal(18,2),
		@StartDateTime datetime = NULL,
		@EndDateTime datetime = NULL,
		@TaxCode nvarchar(15)
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	INSERT INTO EcInvoiceItems(
		UserId,
		InvoiceId,
		TransactionId,
		Quantity,
		Name,
		Description,
		Amount,
		StartDateTime,
		EndDateTime,
		TaxCode
    )
	VALUES (
		@UserId,
		@InvoiceId,
		@TransactionId,
		@Quantity,
		dbo.NewFieldEncrypt(@Name),
		dbo.NewFieldEncrypt(@Description),
		@Amount,
		@StartDateTime,
		@EndDateTime,
		@TaxCode
	)

	DECLARE @Id int
	SET @Id = SCOPE_IDENTITY()
	EXEC CloseCYNEDEXKey
	SELECT @Id
END
GO

                    ");
	}

    public override void Down()
    {
    }
}
