/*
 * Adds a currency to the utilization records and builds the consumption report on top of them. It
 * adds a Currency column, recreates AddAzurePlanUtilizationRecord so that it stores a currency,
 * and creates GetAzurePlanUtilizationRecordsIdsForPeriod to select record ids for one organization
 * and billing window. GetAzurePlanConsumedData takes those ids and aggregates them in two levels,
 * per resource and currency. Both the function and the procedure are dropped first when present,
 * so rerunning the script replaces them with these definitions.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(2203, "#1545: Azure Plan Consumption report")]
    public class Migration2203 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // GetAzurePlanConsumedData copies the ids into a table variable. It first sums
            // Quantity and BillingTotal per organization, usage interval, resource and descriptive
            // field, then regroups by ResourceId, ResourceUri and Currency, taking the earliest
            // start, the latest end, the alphabetically smallest text values and the total
            // Consumed. Price is total billing divided by total consumed, a quantity-weighted
            // average: 2 units at 4.0 plus 3 units at 11.0 gives Consumed 5 and Price 3.0. The
            // cast constants fix column types, and a resource in two currencies yields two rows.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'AzurePlanUtilizationRecords' AND COLUMN_NAME='Currency')
BEGIN
	BEGIN TRANSACTION;
	ALTER TABLE [dbo].[AzurePlanUtilizationRecords] ADD Currency nvarchar(10) NOT NULL DEFAULT 'USD';
	COMMIT;
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddAzurePlanUtilizationRecord')
DROP PROCEDURE AddAzurePlanUtilizationRecord
GO
CREATE PROCEDURE [dbo].[AddAzurePlanUtilizationRecord]
(
	@OrganizationItemId int,
	@UsageStartTimeUtc datetime,
	@UsageEndTimeUtc datetime,
	@OriginTimeOffset float,
	@ResourceId nvarchar(36),
	@ResourceName nvarchar(256),
	@ResourceCategory nvarchar(256),
	@ResourceSubcategory nvarchar(256),
	@Quantity float,
	@BillingTotal float,
	@Unit nvarchar(50),
	@ResourceUri nvarchar(256),
	@Location nvarchar(50),
	@PartNumber nvarchar(50),
	@OrderNumber nvarchar(50),
	@AttributesObjectType nvarchar(50),
	@SubscriptionCode int,
	@Currency nvarchar(10) = 'USD'
)
AS
	DECLARE @Id bigint
	SET @Id = 0
	DECLARE @QuantityExistingAndAccounted float
	DECLARE @QuantityExistingAndNotAccounted float
	DECLARE @BillingTotalExistingAndAccounted float
	DECLARE @BillingTotalExistingAndNotAccounted float

	SELECT @QuantityExistingAndAccounted = SUM(Quantity), @BillingTotalExistingAndAccounted = SUM(BillingTotal)
	FROM AzurePlanUtilizationRecords 
	WHERE OrganizationItemId = @OrganizationItemId and SubscriptionCode = @SubscriptionCode and ResourceId = @ResourceId 
		and UsageStartTimeUtc = @UsageStartTimeUtc and UsageEndTimeUtc = @UsageEndTimeUtc and ResourceUri = @ResourceUri
		and IsAccounted = 1

	SELECT @QuantityExistingAndNotAccounted = Quantity, @BillingTotalExistingAndNotAccounted = BillingTotal
	FROM AzurePlanUtilizationRecords 
	WHERE OrganizationItemId = @OrganizationItemId and SubscriptionCode = @SubscriptionCode and ResourceId = @ResourceId 
		and UsageStartTimeUtc = @UsageStartTimeUtc and UsageEndTimeUtc = @UsageEndTimeUtc and ResourceUri = @ResourceUri
		and IsAccounted = 0

	IF @QuantityExistingAndNotAccounted IS NOT NULL
		AND @QuantityExistingAndAccounted IS NULL
	BEGIN
		
		IF (@QuantityExistingAndNotAccounted) < @Quantity
			UPDATE AzurePlanUtilizationRecords SET Quantity = @Quantity, BillingTotal = @BillingTotal 
			WHERE OrganizationItemId = @OrganizationItemId and SubscriptionCode = @SubscriptionCode and ResourceId = @ResourceId 
				and UsageStartTimeUtc = @UsageStartTimeUtc and UsageEndTimeUtc = @UsageEndTimeUtc 
				and ResourceUri = @ResourceUri
				and Quantity < @Quantity

		RETURN @Id
	END

	IF 	@QuantityExistingAndAccounted IS NOT NULL
	BEGIN
		IF @QuantityExistingAndNotAccounted IS NULL 
		BEGIN
			
			IF (@QuantityExistingAndAccounted) < @Quantity
			BEGIN
				INSERT INTO AzurePlanUtilizationRecords 
					(OrganizationItemId, UsageStartTimeUtc, UsageEndTimeUtc, ResourceId, ResourceName, ResourceCategory, ResourceSubcategory, 
					Quantity, BillingTotal,
					Unit, ResourceUri, Location, OrderNumber, PartNumber, AttributesObjectType, OriginTimeOffset, SubscriptionCode, Currency) 
				VALUES (@OrganizationItemId, @UsageStartTimeUtc, @UsageEndTimeUtc, @ResourceId, @ResourceName, @ResourceCategory, @ResourceSubcategory, 
					@Quantity - (@QuantityExistingAndAccounted), @BillingTotal - (@BillingTotalExistingAndAccounted),
					@Unit, @ResourceUri, @Location, @OrderNumber, @PartNumber, @AttributesObjectType, @OriginTimeOffset, @SubscriptionCode, @Currency)
	
				RETURN @@IDENTITY
			END
		END
		ELSE
		BEGIN
			IF (@QuantityExistingAndAccounted + @QuantityExistingAndNotAccounted) < @Quantity
				UPDATE AzurePlanUtilizationRecords SET Quantity = @Quantity - @QuantityExistingAndAccounted, BillingTotal = @BillingTotal - @BillingTotalExistingAndAccounted
				WHERE OrganizationItemId = @OrganizationItemId and SubscriptionCode = @SubscriptionCode and ResourceId = @ResourceId 
					and UsageStartTimeUtc = @UsageStartTimeUtc and UsageEndTimeUtc = @UsageEndTimeUtc 
					and ResourceUri = @ResourceUri
					and IsAccounted = 0
		END

		RETURN @Id
	END

	INSERT INTO AzurePlanUtilizationRecords 
		(OrganizationItemId, UsageStartTimeUtc, UsageEndTimeUtc, ResourceId, ResourceName, ResourceCategory, ResourceSubcategory, Quantity, BillingTotal,
		Unit, ResourceUri, Location, OrderNumber, PartNumber, AttributesObjectType, OriginTimeOffset, SubscriptionCode, Currency) 
	VALUES (@OrganizationItemId, @UsageStartTimeUtc, @UsageEndTimeUtc, @ResourceId, @ResourceName, @ResourceCategory, @ResourceSubcategory, @Quantity, @BillingTotal,
		@Unit, @ResourceUri, @Location, @OrderNumber, @PartNumber, @AttributesObjectType, @OriginTimeOffset, @SubscriptionCode, @Currency)

	RETURN @@IDENTITY
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'TF' AND name = 'GetAzurePlanUtilizationRecordsIdsForPeriod')
DROP FUNCTION GetAzurePlanUtilizationRecordsIdsForPeriod
GO
CREATE FUNCTION [dbo].[GetAzurePlanUtilizationRecordsIdsForPeriod] 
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
	FROM AzurePlanUtilizationRecords aur
	WHERE aur.OrganizationItemId = @OrganizationItemId
		AND (@MinUsageStartTimeUtc IS NULL OR aur.UsageStartTimeUtc >= @MinUsageStartTimeUtc)
		AND aur.UsageStartTimeUtc >= @BillingPeriodStartTimeUtc AND aur.UsageEndTimeUtc <= @BillingPeriodEndTimeUtc
	
	RETURN 
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAzurePlanConsumedData')
DROP PROCEDURE GetAzurePlanConsumedData
GO
CREATE PROCEDURE [dbo].[GetAzurePlanConsumedData] (
	@OrganizationItemId int,
	@BillingPeriodStartDate datetime,
	@BillingPeriodEndDate datetime,
	@BillingPeriodStartTimeUtc datetime,
	@BillingPeriodEndTimeUtc datetime,
	@MinUsageStartTimeUtc datetime = NULL
)
AS
	DECLARE @ActualRecordIds TABLE (Id bigint);
	INSERT INTO @ActualRecordIds (Id)
	SELECT Id from GetAzurePlanUtilizationRecordsIdsForPeriod(
				@OrganizationItemId, @BillingPeriodStartDate, @BillingPeriodEndDate, @BillingPeriodStartTimeUtc, @BillingPeriodEndTimeUtc, @MinUsageStartTimeUtc)

	SELECT 
		U.StartDateTimeUtc,
		U.EndDateTimeUtc,
		U.ResourceId,
		U.ResourceUri,
		U.ResourceCategory,
		U.ResourceSubcategory,
		U.ResourceName,
		U.Unit,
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
			MIN(ResourceCategory) AS ResourceCategory,
			MIN(ResourceSubcategory) AS ResourceSubcategory,
			MIN(ResourceName) AS ResourceName,
			MIN(Unit) AS Unit,
			cast(0 as bigint) as MeterId,
			SUM(ConsumedData.Consumed) as Consumed,
			cast (0.0 as float) AS IncludedQuantity,
			ConsumedData.Currency,
			cast (0.0 as money) as PriceLevelMinValue,
			cast(NULL as money) as PriceLevelMaxValue,
			cast (SUM(BillingTotal) / SUM(ConsumedData.Consumed) AS float) AS Price
		FROM
			(SELECT 
				OrganizationItemId,
				UsageStartTimeUtc,
				UsageEndTimeUtc,
				aur.ResourceId,
				ResourceUri,
				aur.ResourceCategory,
				aur.ResourceSubcategory,
				aur.ResourceName,
				aur.Unit,
				aur.Currency,
				SUM(Quantity) as Consumed,
				SUM(BillingTotal) as BillingTotal
			FROM AzurePlanUtilizationRecords aur
			WHERE 
				aur.Id in (SELECT Id from @ActualRecordIds)
			GROUP BY
				aur.OrganizationItemId,
				aur.UsageStartTimeUtc,
				aur.UsageEndTimeUtc,
				aur.ResourceId,
				aur.ResourceUri,
				aur.ResourceCategory,
				aur.ResourceSubcategory,
				aur.ResourceName,
				aur.Unit,
				aur.Currency
			) ConsumedData
		GROUP BY
			ConsumedData.ResourceId,
			ConsumedData.ResourceUri,
			ConsumedData.Currency
		) U

RETURN
GO
");
        }

        /// <summary>
        /// Runs no statements, so migrating down past this version keeps the Currency column, the
        /// procedure and the function.
        /// </summary>
        public override void Down()
        {
        }
    }
}
