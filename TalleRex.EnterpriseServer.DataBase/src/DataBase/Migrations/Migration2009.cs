/*
 * Migration 2009 drops GetEcInvoiceTaxItems if it is present and recreates it to read the items of
 * one user's invoice from EcInvoiceItemsDecrypted.
 */
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.SqlServer;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2009, "Decryption GetEcInvoiceTaxItems")]
    public class Migration2009 : Migration
    {
        /// <summary>
        /// An item counts only when its transaction and that transaction's subscription belong to
        /// the same user. UnitPrice is Amount divided by Quantity, so Amount 30 and Quantity 3 give
        /// 10. Description is the item name, or an empty string when the name is null. For invoices
        /// with IsAzure = 1 it is followed by 'Azure Subscription. ' and the invoice comment.
        /// </summary>
        public override void Up()
        {
            // Items are read from the decrypted view between opening and closing the key.
            this.Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEcInvoiceTaxItems')
DROP PROCEDURE GetEcInvoiceTaxItems
GO
CREATE PROCEDURE [dbo].[GetEcInvoiceTaxItems]
(
	@InvoiceId int,
	@UserId int
)
AS
EXEC OpenCYNEDEXKey

        SELECT [EcInvoiceItems].[Id]
	        ,[EcInvoiceItems].[Quantity]
            ,[EcInvoiceItems].[TaxCode] AS ProductTaxCode
	        ,[EcInvoiceItems].[Amount]/[EcInvoiceItems].[Quantity] AS UnitPrice
            ,isnull([EcInvoiceItems].[Name], '') 
				+ CASE WHEN i.IsAzure=1 THEN 'Azure Subscription. ' + isnull(i.Comment, '') ELSE '' END COLLATE Latin1_General_CI_AS 
				AS Description
        FROM EcInvoiceItemsDecrypted EcInvoiceItems
            JOIN EcTransactions ON EcInvoiceItems.TransactionId=EcTransactions.Id AND EcInvoiceItems.UserId=EcTransactions.UserId 
            JOIN EcSubscriptions ON EcSubscriptions.Id = EcTransactions.SubscriptionId AND EcSubscriptions.UserId = EcTransactions.UserId
			join EcInvoices i on EcInvoiceItems.InvoiceId=i.Id
        WHERE EcInvoiceItems.UserId = @userId AND EcInvoiceItems.InvoiceId = @InvoiceId

EXEC CloseCYNEDEXKey
RETURN
GO
");
        }

        /// <summary>
        /// Down is empty, so a rollback keeps this version of the procedure.
        /// </summary>
        public override void Down()
        {
        }
    }
}
