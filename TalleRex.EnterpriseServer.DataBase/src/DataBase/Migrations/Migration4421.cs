/*
 * Rebuilds the PartnerInvoiceItems table with the invoice line columns and deletes every
 * PartnerInvoices row. All of this sits inside one existence check: it runs only when
 * information_schema already lists columns for PartnerInvoiceItems. On a database without that
 * table, the script changes nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4421, "#12966, Create additional Azure consumption invoice lines that were not billed before.")]
    public class Migration4421 : Migration
    {
        public override void Up()
        {
            // The old items table is dropped before the invoices are deleted and recreated
            // afterwards, so no old item rows survive to point at removed invoices. Each new item
            // links to its invoice through InvoiceNumber, and ON DELETE CASCADE removes an
            // invoice's items whenever that invoice row is later deleted. Price, quantity and
            // total columns are FLOAT, and AzureEcInvoiceId is the only column explicitly marked
            // NULL.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'PartnerInvoiceItems')
BEGIN
DROP TABLE PartnerInvoiceItems
DELETE FROM PartnerInvoices

CREATE TABLE PartnerInvoiceItems (
        Id INT IDENTITY(1,1) PRIMARY KEY,
        PartnerId NVARCHAR(50),
        CustomerId NVARCHAR(50),
        CustomerName NVARCHAR(100),
        CustomerDomainName NVARCHAR(100),
        CustomerCountry NVARCHAR(10),
        InvoiceNumber NVARCHAR(15),
        MpnId NVARCHAR(50),
        Tier2MpnId NVARCHAR(50),
        OrderId NVARCHAR(50),
        OrderDate DATETIMEOFFSET,
        ProductId NVARCHAR(50),
        SkuId NVARCHAR(50),
        AvailabilityId NVARCHAR(50),
        SkuName NVARCHAR(100),
        ProductName NVARCHAR(100),
        ChargeType NVARCHAR(20),
        UnitPrice FLOAT,
        Quantity FLOAT,
        Subtotal FLOAT,
        TaxTotal FLOAT,
        Total FLOAT,
        Currency NVARCHAR(10),
        PriceAdjustmentDescription NVARCHAR(MAX), -- JSON array as string
        PublisherName NVARCHAR(100),
        PublisherId NVARCHAR(50),
        SubscriptionDescription NVARCHAR(200),
        SubscriptionId NVARCHAR(50),
        ChargeStartDate DATETIMEOFFSET,
        ChargeEndDate DATETIMEOFFSET,
        TermAndBillingCycle NVARCHAR(100),
        EffectiveUnitPrice FLOAT,
        UnitType NVARCHAR(50),
        AlternateId NVARCHAR(50),
        BillableQuantity FLOAT,
        BillingFrequency NVARCHAR(50),
        PricingCurrency NVARCHAR(10),
        PCToBCExchangeRate FLOAT,
        PCToBCExchangeRateDate DATETIMEOFFSET,
        MeterDescription NVARCHAR(200),
        ReservationOrderId NVARCHAR(100),
        CreditReasonCode NVARCHAR(100),
        SubscriptionStartDate DATETIMEOFFSET,
        SubscriptionEndDate DATETIMEOFFSET,
        ReferenceId NVARCHAR(50),
        ProductQualifiers NVARCHAR(MAX), -- Assuming this is a JSON array
        PromotionId NVARCHAR(50),
        ProductCategory NVARCHAR(50),
		AzureEcInvoiceId INT NULL,
        FOREIGN KEY (InvoiceNumber) REFERENCES PartnerInvoices(Id) ON DELETE CASCADE
    );
END
GO

");
        }

        /// <summary>
        /// Down is empty, so rolling back leaves the rebuilt table and the emptied PartnerInvoices
        /// as they are.
        /// </summary>
        public override void Down()
        {
        }
    }
}
