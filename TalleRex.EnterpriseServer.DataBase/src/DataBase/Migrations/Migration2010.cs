/*
 * Replaces the GetEcInvoiceTaxItems stored procedure, which lists one invoice's items for a given
 * user with quantity, tax code, unit price and a description. The procedure runs OpenCYNEDEXKey
 * before it reads the EcInvoiceItemsDecrypted view and runs CloseCYNEDEXKey afterwards.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2010, "GetEcInvoiceTaxItems. Azure Add-on name")]
    public class Migration2010 : Migration
    {
        public override void Up()
        {
            // UnitPrice is Amount divided by Quantity, so an item with Amount 30 and Quantity 3
            // gives 10. Description appends the linked product name only when the invoice's
            // IsAzure is 1.
            Execute.Sql($@"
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
