/*
 * Replaces GetEcInvoiceTaxItems, which lists one invoice's items for a user with a unit price and
 * a description. For Azure invoices the description has the product name appended.
 */
using FluentMigrator;
using FluentMigrator.Extensions;
using FluentMigrator.Expressions;
using FluentMigrator.SqlServer;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2010, "GetEcInvoiceTaxItems. Azure Add-on name")]
    public class Migration2010 : Migration
    {
        public override void Up()
        {
            // The drop and the create sit in separate GO batches because CREATE PROCEDURE must
            // start its batch. The query reads the decrypted items view between the key open and
            // close calls, and the key is closed before RETURN. UnitPrice is Amount/Quantity, so
            // 30 over 3 gives 10. The LEFT joins keep items whose subscription has no add-on or
            // product.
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
				+ CASE WHEN i.IsAzure=1 THEN p.Name ELSE '' END COLLATE Latin1_General_CI_AS 
				AS Description
        FROM EcInvoiceItemsDecrypted EcInvoiceItems
            JOIN EcTransactions ON EcInvoiceItems.TransactionId=EcTransactions.Id AND EcInvoiceItems.UserId=EcTransactions.UserId 
            JOIN EcSubscriptions ON EcSubscriptions.Id = EcTransactions.SubscriptionId AND EcSubscriptions.UserId = EcTransactions.UserId
			JOIN EcInvoices i on EcInvoiceItems.InvoiceId=i.Id
			JOIN EcSubscriptions s on i.SubscriptionId = s.Id
			LEFT OUTER JOIN PackageAddons pa on s.PackageAddonId = pa.PackageAddonID
			LEFT OUTER JOIN EcProducts p on pa.PlanID = p.PlanId
        WHERE EcInvoiceItems.UserId = @userId AND EcInvoiceItems.InvoiceId = @InvoiceId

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
