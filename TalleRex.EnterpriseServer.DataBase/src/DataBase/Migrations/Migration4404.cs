/*
 * Creates the invoice header table PartnerInvoices and its line item table PartnerInvoiceItems in
 * one batch. Both are created only when information_schema lists no columns for PartnerInvoices,
 * which means that table does not exist yet. Headers are keyed by a string Id of up to 15
 * characters, and each line item carries its invoice number with customer, product, pricing and
 * subscription data.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4404, "#12947, Microsoft Partner Invoice Line Item Recon Sync")]
    public class Migration4404 : Migration
    {
        public override void Up()
        {
            // PartnerInvoices is created first because the item table's foreign key refers to it.
            // InvoiceNumber matches Id's NVARCHAR(15), and ON DELETE CASCADE removes an invoice's
            // items along with it. Money columns are DECIMAL(18, 2), so amounts keep two decimal
            // places, while quantities and exchange rates are FLOAT. The guard checks only
            // PartnerInvoices, so the item table is created only together with it.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'PartnerInvoices')
BEGIN
CREATE TABLE PartnerInvoices (
        Id NVARCHAR(15) PRIMARY KEY,
        InvoiceDate DATETIMEOFFSET NOT NULL,
        CurrencyCode NVARCHAR(10) NOT NULL,
        TotalAmount DECIMAL(18, 2) NOT NULL,
        PaidAmount DECIMAL(18, 2) NOT NULL,
        BillingPeriodStartDate DATETIMEOFFSET NOT NULL,
        BillingPeriodEndDate DATETIMEOFFSET NOT NULL,
        PdfDownloadLink NVARCHAR(MAX)
    );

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
        UnitPrice DECIMAL(18, 2),
        Quantity FLOAT,
        Subtotal DECIMAL(18, 2),
        TaxTotal DECIMAL(18, 2),
        Total DECIMAL(18, 2),
        Currency NVARCHAR(10),
        PriceAdjustmentDescription NVARCHAR(MAX), -- JSON array as string
        PublisherName NVARCHAR(100),
        PublisherId NVARCHAR(50),
        SubscriptionDescription NVARCHAR(200),
        SubscriptionId NVARCHAR(50),
        ChargeStartDate DATETIMEOFFSET,
        ChargeEndDate DATETIMEOFFSET,
        TermAndBillingCycle NVARCHAR(100),
        EffectiveUnitPrice DECIMAL(18, 2),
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
        FOREIGN KEY (InvoiceNumber) REFERENCES PartnerInvoices(Id) ON DELETE CASCADE
    );
END
GO
                ");
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
