/*
 * Redefines GetAzureInvoicesTotalItemsForPeriod so that it reads only the AzurePlan utilization
 * tables and no longer takes @ForAzurePlan. Down restores the two-branch form, which chose between
 * the AzureUtilizationRecords tables and the AzurePlan ones. Both directions return the same
 * columns, so readers of the result see the same shape either way.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4208, "#11708: Remove the obsolete algorithms for supporting the old-fashioned Azure CSP Subscriptions")]
    public class Migration4208 : Migration
    {
        public override void Up()
        {
            // The procedure first collects the distinct invoice ids linked to the records that
            // GetAzurePlanUtilizationRecordsIdsForPeriod returns for the organization and period.
            // It then joins their invoice items and folds them into one row per invoice,
            // ResourceId and ResourceUri. Costs and billable amounts are summed, the range runs
            // from the earliest start to the latest end, and MIN picks one value for each text
            // column. Example: two items for one resource costing 1.5 and 2.0 become one row with
            // CostRounded 3.5. Callers that still pass @ForAzurePlan get an error, since the
            // parameter no longer exists.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetAzureInvoicesTotalItemsForPeriod]
(
	@OrganizationItemId int,
	@BillingPeriodStartDate datetime,
	@BillingPeriodEndDate datetime,
	@BillingPeriodStartTimeUtc datetime,
	@BillingPeriodEndTimeUtc datetime,
	@MinUsageStartTimeUtc datetime = NULL
)
AS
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
            // Brings back @ForAzurePlan with default 0. A value of 0 takes the
            // AzureUtilizationRecords tables and GetAzureUtilizationRecordsIdsForPeriod, and 1
            // takes the AzurePlan path, which matches the Up body.
            Execute.Sql(@"
-- Restore procedure old version
ALTER PROCEDURE [dbo].[GetAzureInvoicesTotalItemsForPeriod]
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
    }
}
