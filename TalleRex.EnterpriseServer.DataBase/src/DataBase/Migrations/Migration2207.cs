/*
 * Adds invoice tracking for Azure Plan usage and makes the invoice queries serve both classic and
 * plan records. A new table links each plan utilization record to at most one invoice, since the
 * record id is its primary key. A NULL or absent invoice id marks a record as not invoiced. Both
 * procedures take @ForAzurePlan: 0 reads the classic record and link tables, and any other value,
 * NULL included, reads the plan tables, with the period filter coming from the matching
 * ids-for-period function.
 */
namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;

    /// <summary>
    /// The table, its two foreign keys and the index are created only when the table is absent.
    /// WITH CHECK validates existing rows, of which a new table has none. The index on EcInvoiceId
    /// serves lookups and joins by invoice.
    /// </summary>
    [Migration(2207, "#1545 Azure Plan Invoices")]
    public class Migration2207 : Migration
    {
        /// <summary>
        /// The whole table block is skipped when the table already exists, so changing its
        /// definition here will not reach databases that have it. Each procedure is dropped and
        /// recreated in its own GO batch, so reruns replace the definitions.
        /// </summary>
        public override void Up()
        {
            // GetAzureUtilizationRecordsNotInvoiced left joins the link table, so a record with no
            // link row counts as not invoiced, just like one whose invoice id is NULL; rows come
            // ordered by usage start. GetAzureInvoicesTotalItemsForPeriod first collects the
            // distinct invoices linked to any record in the period, so two records on one invoice
            // bring it in only once. It then totals every item of those invoices per resource id
            // and uri, including items not tied to the period's records. Descriptive fields take
            // their lowest value, and the dates span from the earliest start to the latest end.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzurePlanUtilizationRecordAccountsData')
BEGIN
	CREATE TABLE [dbo].[AzurePlanUtilizationRecordAccountsData](
		[UtilizationRecordId] [bigint] NOT NULL PRIMARY KEY,
		[EcInvoiceId] [int] NULL,
		[AddingTime] [datetime] NOT NULL DEFAULT getdate()
	)

	ALTER TABLE [dbo].[AzurePlanUtilizationRecordAccountsData]  WITH CHECK ADD  CONSTRAINT [FK_AzurePlanUtilizationRecordAccountsData_AzureEcInvoices] FOREIGN KEY([EcInvoiceId])
	REFERENCES [dbo].[AzureEcInvoices] ([Id])

	ALTER TABLE [dbo].[AzurePlanUtilizationRecordAccountsData] CHECK CONSTRAINT [FK_AzurePlanUtilizationRecordAccountsData_AzureEcInvoices]

	ALTER TABLE [dbo].[AzurePlanUtilizationRecordAccountsData]  WITH CHECK ADD  CONSTRAINT [FK_AzurePlanUtilizationRecordAccountsData_UtilizationRecords] FOREIGN KEY([UtilizationRecordId])
	REFERENCES [dbo].[AzurePlanUtilizationRecords] ([Id])

	ALTER TABLE [dbo].[AzurePlanUtilizationRecordAccountsData] CHECK CONSTRAINT [FK_AzurePlanUtilizationRecordAccountsData_UtilizationRecords]

	CREATE NONCLUSTERED INDEX [IX_AzurePlanUtilizationRecordAccountsData_EcInvoiceId] ON [dbo].[AzurePlanUtilizationRecordAccountsData]
	(
		[EcInvoiceId] ASC
	)
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAzureUtilizationRecordsNotInvoiced')
DROP PROCEDURE GetAzureUtilizationRecordsNotInvoiced
GO
CREATE PROCEDURE [dbo].[GetAzureUtilizationRecordsNotInvoiced]
(
	@OrganizationItemId int = 13,
	@MinUsageStartTimeUtc datetime = NULL,
	@ForAzurePlan bit = 0
)
AS
IF (@ForAzurePlan = 0)
	SELECT aur.[Id]
		,aur.[OrganizationItemId]
		,aur.[UsageStartTimeUtc]
		,aur.[UsageEndTimeUtc]
		,aur.[OriginTimeOffset]
		,aur.[ResourceId]
		,aur.[ResourceName]
		,aur.[ResourceCategory]
		,aur.[ResourceSubcategory]
		,aur.[Quantity]
		,aur.[Unit]
		,aur.[ResourceUri]
		,aur.[Location]
		,aur.[PartNumber]
		,aur.[OrderNumber]
		,aur.[AttributesObjectType]
		--,aas.BillingPeriodStartDate
		--,aas.BillingPeriodEndDate
	FROM AzureUtilizationRecords aur
		LEFT OUTER JOIN AzureUtilizationRecordAccountsData aurad on aur.Id=aurad.UtilizationRecordId
		--LEFT OUTER JOIN AzureAccountStatements aas on aurad.AccountStatementId = aas.Id
	WHERE aur.OrganizationItemId = @OrganizationItemId
		AND (aurad.EcInvoiceId IS NULL)
		AND (@MinUsageStartTimeUtc IS NULL OR aur.[UsageStartTimeUtc] >= @MinUsageStartTimeUtc)
	ORDER BY aur.[UsageStartTimeUtc]
ELSE
	SELECT aur.[Id]
		,aur.[OrganizationItemId]
		,aur.[UsageStartTimeUtc]
		,aur.[UsageEndTimeUtc]
		,aur.[OriginTimeOffset]
		,aur.[ResourceId]
		,aur.[ResourceName]
		,aur.[ResourceCategory]
		,aur.[ResourceSubcategory]
		,aur.[Quantity]
		,aur.[Unit]
		,aur.[ResourceUri]
		,aur.[Location]
		,aur.[PartNumber]
		,aur.[OrderNumber]
		,aur.[AttributesObjectType]
	FROM AzurePlanUtilizationRecords aur
		LEFT OUTER JOIN AzurePlanUtilizationRecordAccountsData aurad on aur.Id=aurad.UtilizationRecordId
	WHERE aur.OrganizationItemId = @OrganizationItemId
		AND (aurad.EcInvoiceId IS NULL)
		AND (@MinUsageStartTimeUtc IS NULL OR aur.[UsageStartTimeUtc] >= @MinUsageStartTimeUtc)
	ORDER BY aur.[UsageStartTimeUtc]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAzureInvoicesTotalItemsForPeriod')
DROP PROCEDURE GetAzureInvoicesTotalItemsForPeriod
GO
CREATE PROCEDURE [dbo].[GetAzureInvoicesTotalItemsForPeriod]
(
	@OrganizationItemId int,
	@BillingPeriodStartDate datetime,
	@BillingPeriodEndDate datetime,
	@BillingPeriodStartTimeUtc datetime,
	@BillingPeriodEndTimeUtc datetime,
	@MinUsageStartTimeUtc datetime = NULL,
	@ForAzurePlan bit = 0
)
AS
IF (@ForAzurePlan = 0)
	SELECT 
		G.EcInvoiceId as InvoiceId
		,aeii.ResourceId
		,aeii.ResourceUri
		,MIN(aeii.ResourceCategory) as ResourceCategory
		,MIN(aeii.ResourceSubcategory) as ResourceSubcategory
		,MIN(aeii.ResourceName) as ResourceName
		,MIN(aeii.Unit) as Unit
		,MIN(aeii.Currency) as Currency
		,SUM(aeii.ConsumedBillable) as ConsumedBillable
		,SUM(aeii.CostRounded) as CostRounded
		,MIN(aeii.StartDateTime) as StartDateTime
		,MAX(aeii.EndDateTime) as EndDateTime
	FROM (
		SELECT DISTINCT
			aurad.EcInvoiceId 
		FROM AzureUtilizationRecordAccountsData aurad
			JOIN AzureUtilizationRecords aur on aurad.UtilizationRecordId = aur.Id
		WHERE aurad.EcInvoiceId IS NOT NULL
		    AND aur.Id in (SELECT Id from GetAzureUtilizationRecordsIdsForPeriod(
			@OrganizationItemId, @BillingPeriodStartDate, @BillingPeriodEndDate, @BillingPeriodStartTimeUtc, @BillingPeriodEndTimeUtc, @MinUsageStartTimeUtc))
		) G
		JOIN AzureEcInvoiceItems aeii on G.EcInvoiceId = aeii.InvoiceId
	GROUP BY
		G.EcInvoiceId
		,aeii.ResourceId
		,aeii.ResourceUri
ELSE
	SELECT 
		G.EcInvoiceId as InvoiceId
		,aeii.ResourceId
		,aeii.ResourceUri
		,MIN(aeii.ResourceCategory) as ResourceCategory
		,MIN(aeii.ResourceSubcategory) as ResourceSubcategory
		,MIN(aeii.ResourceName) as ResourceName
		,MIN(aeii.Unit) as Unit
		,MIN(aeii.Currency) as Currency
		,SUM(aeii.ConsumedBillable) as ConsumedBillable
		,SUM(aeii.CostRounded) as CostRounded
		,MIN(aeii.StartDateTime) as StartDateTime
		,MAX(aeii.EndDateTime) as EndDateTime
	FROM (
		SELECT DISTINCT
			aurad.EcInvoiceId 
		FROM AzurePlanUtilizationRecordAccountsData aurad
			JOIN AzurePlanUtilizationRecords aur on aurad.UtilizationRecordId = aur.Id
		WHERE aurad.EcInvoiceId IS NOT NULL
		    AND aur.Id in (SELECT Id from GetAzurePlanUtilizationRecordsIdsForPeriod(
			@OrganizationItemId, @BillingPeriodStartDate, @BillingPeriodEndDate, @BillingPeriodStartTimeUtc, @BillingPeriodEndTimeUtc, @MinUsageStartTimeUtc))
		) G
		JOIN AzureEcInvoiceItems aeii on G.EcInvoiceId = aeii.InvoiceId
	GROUP BY
		G.EcInvoiceId
		,aeii.ResourceId
		,aeii.ResourceUri
GO

");
        }

		public override void Down()
		{
		}
	}
}
