/*
 * Recreates two Azure billing procedures and empties the consumption report caches.
 * AddAzureRateCardMeter inserts or renames a rate-card meter and clears cache rows tied to an old
 * category. GetAzureConsumedData sums utilization for a billing period and prices it per rate
 * tier, reading category, subcategory, name and unit from AzureRateCardMeters at query time. GO
 * separators split the script into batches because CREATE PROCEDURE must be the first statement of
 * its batch.
 */
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(17, "Rename resources in Azure Rate Cards...")]
public class Migration0017 : Migration
{
    public override void Up()
    {
        // GetAzureConsumedData first collects the period's record ids into a table variable, and
        // both subqueries reuse it. PriceRegions pairs each tier's MinimumValue with the smallest
        // higher MinimumValue of the same meter, so tiers 0, 100 and 1000 become 0 to 100, 100 to
        // 1000 and 1000 to NULL. Consumption joins only meters whose effective window contains the
        // usage interval. The outer grouping sums per resource, URI, meter and tier, so every tier
        // row of a meter carries the same total.
        Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddAzureRateCardMeter')
DROP PROCEDURE AddAzureRateCardMeter
GO
CREATE PROCEDURE [dbo].[AddAzureRateCardMeter]
(
	@RateCardId int,
	@ResourceId nvarchar(36),
	@EffectiveDate datetime,
	@Name nvarchar(256),
	@Category nvarchar(256),
	@Subcategory nvarchar(256),
	@Region nvarchar(50),
	@Unit nvarchar(50),
	@IncludedQuantity float
)
AS
	DECLARE @Id bigint
	SET @Id = 0
	DECLARE @OldCategory nvarchar(256), @OldSubcategory nvarchar(256), @OldName nvarchar(256), @OldUnit nvarchar(50)
	SELECT @Id = Id, @OldCategory = Category, @OldSubcategory = Subcategory, @OldName = Name, @OldUnit = Unit 
	FROM AzureRateCardMeters 
	WHERE RateCardId = @RateCardId and ResourceId = @ResourceId and EffectiveDate = @EffectiveDate

	IF @Id = 0
	BEGIN
		INSERT INTO [dbo].[AzureRateCardMeters] (ResourceId, EffectiveDate, Name, Category, Subcategory, Region, Unit, IncludedQuantity, RateCardId) 
		VALUES (@ResourceId, @EffectiveDate, @Name, @Category, @Subcategory, @Region, @Unit, @IncludedQuantity, @RateCardId)
		RETURN @@IDENTITY
	END
	SET @Id = 0
	IF (@OldCategory <> @Category OR @OldSubcategory <> @Subcategory OR @OldName <> @Name OR @OldUnit <> @Unit)
		UPDATE AzureRateCardMeters SET
			Category = @Category,
			Subcategory = @Subcategory,
			Name = @Name,
			Unit = @Unit
		WHERE RateCardId = @RateCardId and ResourceId = @ResourceId and EffectiveDate = @EffectiveDate
	IF (@OldCategory <> @Category)
		DELETE AzureConsumedReportByResourcesCache WHERE CHARINDEX(@OldCategory, ResourceCategory) = 1
    RETURN @Id
GO

DELETE FROM AzureConsumedReportByResourcesCache
DELETE AzureConsumedReportCache
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAzureConsumedData')
DROP PROCEDURE GetAzureConsumedData
GO
CREATE PROCEDURE [dbo].[GetAzureConsumedData] (
	@OrganizationItemId int,
	@RateCadrId int,
	@BillingPeriodStartDate datetime,
	@BillingPeriodEndDate datetime,
	@BillingPeriodStartTimeUtc datetime,
	@BillingPeriodEndTimeUtc datetime
)
AS
	DECLARE @ActualRecordIds TABLE (Id bigint);
	INSERT INTO @ActualRecordIds (Id)
	SELECT Id from GetAzureUtilizationRecordsIdsForPeriod(
				@OrganizationItemId, @BillingPeriodStartDate, @BillingPeriodEndDate, @BillingPeriodStartTimeUtc, @BillingPeriodEndTimeUtc)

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
");
    }

    public override void Down()
    {
    }
}
