/*
 * Updates four existing SQL Server objects that read Azure usage for billing, so each can also
 * filter usage by an optional minimum start time (@MinUsageStartTimeUtc).
 * GetAzureUtilizationRecordsIdsForPeriod picks an organization's record ids whose usage window
 * lies inside the UTC billing period. GetAzureConsumedData and GetAzureInvoicesTotalItemsForPeriod
 * both start from that id set. GetAzureUtilizationRecordsNotInvoiced lists records whose
 * accounts-data row is missing or has no EcInvoiceId, ordered by start time. In every object a
 * NULL minimum disables that filter, so callers that omit the new parameter get the previous rows.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator runs Up once for version 2191, after all lower versions and before any higher
    /// ones.
    /// </summary>
    [Migration(2191, "Start Billing Date for Azure subscription")]
    public class Migration2191 : Migration
    {
        /// <summary>
        /// The ALTER statements need these objects to exist already, so an earlier migration must
        /// have created them.
        /// </summary>
        public override void Up()
        {
            // The GO lines split the script into batches, because SQL Server needs each ALTER
            // PROCEDURE or ALTER FUNCTION to start its own batch. In GetAzureConsumedData,
            // NextValue is the smallest MinimumValue of the same meter that is greater than this
            // rate's MinimumValue, or NULL for the top tier. For example, rates at 0 and 100 give
            // the pairs 0–100 and 100–NULL. Every tier row of a meter receives the same summed
            // Consumed, so a total of 150 appears on both rows, and the split across tiers is left
            // to the reader of the result. A usage row is priced by a meter only if its whole
            // window falls within that meter's effective dates.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetAzureUtilizationRecordsNotInvoiced]
(
	@OrganizationItemId int = 13,
	@MinUsageStartTimeUtc datetime = NULL
)
AS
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
		,aas.BillingPeriodStartDate
		,aas.BillingPeriodEndDate
	FROM AzureUtilizationRecords aur
		LEFT OUTER JOIN AzureUtilizationRecordAccountsData aurad on aur.Id=aurad.UtilizationRecordId
		LEFT OUTER JOIN AzureAccountStatements aas on aurad.AccountStatementId = aas.Id
	WHERE aur.OrganizationItemId = @OrganizationItemId
		AND (aurad.EcInvoiceId IS NULL)
		AND (@MinUsageStartTimeUtc IS NULL OR aur.[UsageStartTimeUtc] >= @MinUsageStartTimeUtc)
	ORDER BY aur.[UsageStartTimeUtc]
GO

ALTER FUNCTION [dbo].[GetAzureUtilizationRecordsIdsForPeriod] 
(
	@OrganizationItemId int = 13,
	@BillingPeriodStartDate datetime,
	@BillingPeriodEndDate datetime,
	@BillingPeriodStartTimeUtc datetime,
	@BillingPeriodEndTimeUtc datetime,
	@MinUsageStartTimeUtc datetime = NULL
)
RETURNS 
@Result TABLE (Id bigint)
AS
BEGIN
	INSERT INTO @Result
	SELECT DISTINCT aur.Id
	FROM AzureUtilizationRecords aur
	WHERE aur.OrganizationItemId = @OrganizationItemId
		AND (@MinUsageStartTimeUtc IS NULL OR aur.UsageStartTimeUtc >= @MinUsageStartTimeUtc)
		AND aur.UsageStartTimeUtc >= @BillingPeriodStartTimeUtc AND aur.UsageEndTimeUtc <= @BillingPeriodEndTimeUtc
	
	RETURN 
END
GO

ALTER PROCEDURE [dbo].[GetAzureConsumedData] (
	@OrganizationItemId int,
	@RateCadrId int,
	@BillingPeriodStartDate datetime,
	@BillingPeriodEndDate datetime,
	@BillingPeriodStartTimeUtc datetime,
	@BillingPeriodEndTimeUtc datetime,
	@MinUsageStartTimeUtc datetime = NULL
)
AS
	DECLARE @ActualRecordIds TABLE (Id bigint);
	INSERT INTO @ActualRecordIds (Id)
	SELECT Id from GetAzureUtilizationRecordsIdsForPeriod(
				@OrganizationItemId, @BillingPeriodStartDate, @BillingPeriodEndDate, @BillingPeriodStartTimeUtc, @BillingPeriodEndTimeUtc, @MinUsageStartTimeUtc)

	SELECT 
		U.StartDateTimeUtc,
		U.EndDateTimeUtc,
		U.ResourceId,
		U.ResourceUri,
		arcm.Category AS ResourceCategory,
		arcm.Subcategory AS ResourceSubcategory,
		arcm.Name AS ResourceName,
		arcm.Unit AS Unit,
		U.MeterId,
		U.Consumed,
		U.IncludedQuantity,
		U.Currency,
		U.PriceLevelMinValue,
		U.PriceLevelMaxValue,
		U.Price
	FROM
		(SELECT
			MIN(ConsumedData.UsageStartTimeUtc) as StartDateTimeUtc,
			MAX(ConsumedData.UsageEndTimeUtc) as EndDateTimeUtc,
			ConsumedData.ResourceId,
			ConsumedData.ResourceUri,
			PriceRegions.Id as MeterId,
			SUM(ConsumedData.Consumed) as Consumed,
			PriceRegions.IncludedQuantity,
			PriceRegions.Currency,
			PriceRegions.MinimumValue as PriceLevelMinValue,
			PriceRegions.NextValue as PriceLevelMaxValue,
			PriceRegions.Price
		FROM
			(SELECT 
				OrganizationItemId,
				UsageStartTimeUtc,
				UsageEndTimeUtc,
				aur.ResourceId,
				ResourceUri,
				SUM(Quantity) as Consumed
			FROM AzureUtilizationRecords aur
			WHERE 
				aur.Id in (SELECT Id from @ActualRecordIds)
			GROUP BY
				aur.OrganizationItemId,
				aur.UsageStartTimeUtc,
				aur.UsageEndTimeUtc,
				aur.ResourceId,
				aur.ResourceUri
			) ConsumedData
			JOIN
			(SELECT
				arcm.ResourceId,
				arcm.Id,
				arcm.IncludedQuantity,
				arcm.StartEffectiveDate,
				arcm.EndEffectiveDate,
				arc.Currency,
				arcmr.MinimumValue,
				MIN(arcmr1.MinimumValue) AS NextValue,
				arcmr.Price
			FROM AzureRateCardMeterRates arcmr
				JOIN AzureRateCardMetersWithEffectiveDateRegion arcm on arcmr.MeterId = arcm.Id
				JOIN AzureRateCards arc on arcm.RateCardId = arc.Id
				LEFT OUTER JOIN AzureRateCardMeterRates arcmr1 on arcmr.MeterId = arcmr1.MeterId and arcmr.MinimumValue < arcmr1.MinimumValue
			WHERE arcm.RateCardId = @RateCadrId 
				AND arcm.ResourceId in (
					SELECT DISTINCT ResourceId
					FROM AzureUtilizationRecords aur
					WHERE aur.Id in (SELECT Id from @ActualRecordIds))
			GROUP BY 
				arcm.ResourceId,
				arcm.Id,
				arcm.IncludedQuantity,
				arcm.StartEffectiveDate,
				arcm.EndEffectiveDate,
				arc.Currency,
				arcmr.MinimumValue,
				arcmr.Price
			) PriceRegions on ConsumedData.ResourceId = PriceRegions.ResourceId 
				and ConsumedData.UsageStartTimeUtc >= PriceRegions.StartEffectiveDate
				and ConsumedData.UsageEndTimeUtc <= PriceRegions.EndEffectiveDate
		GROUP BY
			ConsumedData.ResourceId,
			ConsumedData.ResourceUri,
			PriceRegions.Id,
			PriceRegions.IncludedQuantity,
			PriceRegions.Currency,
			PriceRegions.MinimumValue,
			PriceRegions.NextValue,
			PriceRegions.Price
		) U
		JOIN AzureRateCardMeters arcm ON U.MeterId = arcm.Id

RETURN
GO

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
GO
");
        }

        /// <summary>
        /// Down makes no changes, so rolling back past 2191 leaves the altered procedure and
        /// function definitions in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
