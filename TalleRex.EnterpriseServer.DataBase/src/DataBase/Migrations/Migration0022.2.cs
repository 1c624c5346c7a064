using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// Recreates AddEcInvoiceItem so Name and Description are stored through NewFieldEncrypt.
    /// </summary>
    [Migration(22, "Fix error in Subscriptions Encryption")]
    public class Migration0022 : Migration
    {
        public override void Up()
        {
            // The key is opened before encrypting. SCOPE_IDENTITY is saved before CloseCYNEDEXKey
            // runs, and the new Id is returned as a one-row result set rather than an output
            // parameter.
            Execute.Sql(
                @"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddEcInvoiceItem')
DROP PROCEDURE AddEcInvoiceItem
GO
CREATE PROCEDURE [dbo].[AddEcInvoiceItem]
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
		@TaxCode nvarchar(10)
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

        /// <summary>
        /// Forward only.
        /// </summary>
        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
