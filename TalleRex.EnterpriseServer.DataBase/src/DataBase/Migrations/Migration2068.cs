/*
 * Redefines UpdateEcInvoiceItem, which attaches a user's not-yet-invoiced items to an invoice for
 * transactions of one type belonging to a subscription or its children. It renames each item after
 * its product and appends the product description.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{

    [Migration(2068, "Override Subscription Setup Fee")]
    public class Migration2068 : Migration
    {
        public override void Up()
        {
            // A subscription matches when ISNULL(ParentId, Id) equals @Id, which covers @Id itself
            // if it has no parent plus every subscription whose ParentId is @Id. Descriptions are
            // decrypted, joined and re-encrypted: item 'Setup' with product 'Plan' gives 'Setup
            // Plan', a NULL item description gives 'Plan', and a NULL product description gives
            // 'Setup '. The InvoiceId IS NULL filter keeps a second call from appending again.
            this.Execute.Sql(@"
ALTER PROCEDURE [dbo].[UpdateEcInvoiceItem]
(
	@Id int,
	@UserId int,
	@InvoiceId int,
	@TransactionType int
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

    UPDATE EcInvoiceItems
    SET InvoiceId = @InvoiceId,
        Name = dbo.NewFieldEncrypt(EcProducts.Name),
	    Description = dbo.NewFieldEncrypt(COALESCE(dbo.NewFieldDecrypt(EcInvoiceItems.Description) + ' ', '') + COALESCE(EcProducts.Description, ''))
    FROM EcTransactions
		JOIN EcInvoiceItems ON EcInvoiceItems.TransactionId=EcTransactions.Id AND EcInvoiceItems.UserId=EcTransactions.UserId 
		JOIN EcSubscriptions ON EcSubscriptions.Id = EcTransactions.SubscriptionId AND EcSubscriptions.UserId = EcTransactions.UserId
		JOIN EcProductPrices ON EcProductPrices.PriceId = EcSubscriptions.PriceId
		JOIN EcProducts ON EcProducts.PlanId = EcProductPrices.PlanId
    WHERE 
	    EcTransactions.TransactionType=@TransactionType
	    AND EcInvoiceItems.InvoiceId IS NULL
	    AND ISNULL(EcSubscriptions.ParentId,EcSubscriptions.Id)=@Id
	    AND EcTransactions.UserId=@UserId;

	EXEC CloseCYNEDEXKey
END
GO
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
