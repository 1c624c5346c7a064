/*
 * Redefines GetAzurePlanConsumedData, which reports Azure plan consumption for a billing period.
 * It first stores the record ids returned by GetAzurePlanUtilizationRecordsIdsForPeriod in a table
 * variable. It then sums utilization records in two grouping passes and returns one row per
 * resource id, resource URI, currency and accounted flag.
 */
using System;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4118, "#11507: Add a new report into Azure: Consumption Report scheduled task")]
    public class Migration4118 : Migration
    {
        /// <summary>
        /// ALTER rather than drop and create, so the procedure must already exist. The inner query
        /// sums quantity and billing per usage interval and resource attributes. The outer query
        /// merges intervals, taking the earliest start, the latest end and the smallest category,
        /// subcategory, name and unit strings. Price is total billing divided by total quantity, so
        /// 12.0 billed over 4 units gives 3.0. Only records with Quantity above 0 are summed, which
        /// keeps that divisor above zero. MeterId, IncludedQuantity and both price levels are
        /// constants in every row.
        /// </summary>
        private const string Sql = @"
ALTER PROCEDURE [dbo].[GetAzurePlanConsumedData] (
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
		U.Price,
		U.IsAccounted
	FROM
		(SELECT
			MIN(ConsumedData.UsageStartTimeUtc) as StartDateTimeUtc,
			MAX(ConsumedData.UsageEndTimeUtc) as EndDateTimeUtc,
			ConsumedData.ResourceId,
			ConsumedData.ResourceUri,
			ConsumedData.IsAccounted,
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
				aur.IsAccounted,
				SUM(Quantity) as Consumed,
				SUM(BillingTotal) as BillingTotal
			FROM AzurePlanUtilizationRecords aur
			WHERE 
				aur.Id in (SELECT Id from @ActualRecordIds)
				AND aur.Quantity > 0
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
				aur.Currency,
				aur.IsAccounted
			) ConsumedData
		GROUP BY
			ConsumedData.ResourceId,
			ConsumedData.ResourceUri,
			ConsumedData.Currency,
			ConsumedData.IsAccounted
		) U

RETURN
GO
";
        public override void Up()
        {
            this.Execute.Sql(Sql);
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
