/*
 * Redefines GetAzurePlanConsumedData so consumption is reported per Azure subscription. It takes
 * the ids of the organization's records for the billing period from
 * GetAzurePlanUtilizationRecordsIdsForPeriod. It sums quantities and billing totals per usage
 * interval and resource. It then rolls those sums up into one row per subscription, resource,
 * resource URI, currency and accounted flag, spanning the earliest start to the latest end, with
 * an average unit price.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4221, "#11709: Multi Azure subscriptions support in Consumption Report")]
	public class Migration4221 : Migration
	{
		/// <summary>
		/// ALTER PROCEDURE fails unless GetAzurePlanConsumedData already exists in the database.
		/// </summary>
		public override void Up()
		{
			// Only records with Quantity above zero are read, so every outer SUM of Consumed is
			// positive and the Price division never divides by zero. SubscriptionCode is
			// left-joined to AzureSubscriptions, so records without a matching code still count
			// and share one NULL SubscriptionId group. Example: one resource with intervals of
			// quantity 2 billed 10 and quantity 3 billed 5 gives Consumed 5 and Price 15 / 5 = 3.
			// Category, subcategory, name and unit take the MIN in each group; MeterId,
			// IncludedQuantity and PriceLevelMinValue are fixed at zero and PriceLevelMaxValue at
			// NULL.
			Execute.Sql("\r\nALTER PROCEDURE [dbo].[GetAzurePlanConsumedData] (\r\n" +
				"	@OrganizationItemId int,\r\n" +
				"	@BillingPeriodStartDate datetime,\r\n" +
				"	@BillingPeriodEndDate datetime,\r\n" +
				"	@BillingPeriodStartTimeUtc datetime,\r\n" +
				"	@BillingPeriodEndTimeUtc datetime,\r\n" +
				"	@MinUsageStartTimeUtc datetime = NULL\r\n" +
				")\r\n" +
				"AS\r\n" +
				"	DECLARE @ActualRecordIds TABLE (Id bigint);\r\n" +
				"	INSERT INTO @ActualRecordIds (Id)\r\n" +
				"	SELECT Id from GetAzurePlanUtilizationRecordsIdsForPeriod(\r\n" +
				"				@OrganizationItemId, @BillingPeriodStartDate, @BillingPeriodEndDate, @BillingPeriodStartTimeUtc, @BillingPeriodEndTimeUtc, @MinUsageStartTimeUtc)\r\n" +
				"\r\n" +
				"	SELECT \r\n" +
				"		U.StartDateTimeUtc,\r\n" +
				"		U.EndDateTimeUtc,\r\n" +
				"		U.SubscriptionId,\r\n" +
				"		U.ResourceId,\r\n" +
				"		U.ResourceUri,\r\n" +
				"		U.ResourceCategory,\r\n" +
				"		U.ResourceSubcategory,\r\n" +
				"		U.ResourceName,\r\n" +
				"		U.Unit,\r\n" +
				"		U.MeterId,\r\n" +
				"		U.Consumed,\r\n" +
				"		U.IncludedQuantity,\r\n" +
				"		U.Currency,\r\n" +
				"		U.PriceLevelMinValue,\r\n" +
				"		U.PriceLevelMaxValue,\r\n" +
				"		U.Price,\r\n" +
				"		U.IsAccounted\r\n" +
				"	FROM\r\n" +
				"		(SELECT\r\n" +
				"			MIN(ConsumedData.UsageStartTimeUtc) as StartDateTimeUtc,\r\n" +
				"			MAX(ConsumedData.UsageEndTimeUtc) as EndDateTimeUtc,\r\n" +
				"			ConsumedData.SubscriptionId,\r\n" +
				"			ConsumedData.ResourceId,\r\n" +
				"			ConsumedData.ResourceUri,\r\n" +
				"			ConsumedData.IsAccounted,\r\n" +
				"			MIN(ResourceCategory) AS ResourceCategory,\r\n" +
				"			MIN(ResourceSubcategory) AS ResourceSubcategory,\r\n" +
				"			MIN(ResourceName) AS ResourceName,\r\n" +
				"			MIN(Unit) AS Unit,\r\n" +
				"			cast(0 as bigint) as MeterId,\r\n" +
				"			SUM(ConsumedData.Consumed) as Consumed,\r\n" +
				"			cast (0.0 as float) AS IncludedQuantity,\r\n" +
				"			ConsumedData.Currency,\r\n" +
				"			cast (0.0 as money) as PriceLevelMinValue,\r\n" +
				"			cast(NULL as money) as PriceLevelMaxValue,\r\n" +
				"			cast (SUM(BillingTotal) / SUM(ConsumedData.Consumed) AS float) AS Price\r\n" +
				"		FROM\r\n" +
				"			(SELECT \r\n" +
				"				aur.OrganizationItemId,\r\n" +
				"				UsageStartTimeUtc,\r\n" +
				"				UsageEndTimeUtc,\r\n" +
				"				asb.SubscriptionId,\r\n" +
				"				aur.ResourceId,\r\n" +
				"				ResourceUri,\r\n" +
				"				aur.ResourceCategory,\r\n" +
				"				aur.ResourceSubcategory,\r\n" +
				"				aur.ResourceName,\r\n" +
				"				aur.Unit,\r\n" +
				"				aur.Currency,\r\n" +
				"				aur.IsAccounted,\r\n" +
				"				SUM(Quantity) as Consumed,\r\n" +
				"				SUM(BillingTotal) as BillingTotal\r\n" +
				"			FROM AzurePlanUtilizationRecords aur\r\n" +
				"				left outer join AzureSubscriptions asb on aur.SubscriptionCode=asb.Code\r\n" +
				"			WHERE \r\n" +
				"				aur.Id in (SELECT Id from @ActualRecordIds)\r\n" +
				"				AND aur.Quantity > 0\r\n" +
				"			GROUP BY\r\n" +
				"				aur.OrganizationItemId,\r\n" +
				"				aur.UsageStartTimeUtc,\r\n" +
				"				aur.UsageEndTimeUtc,\r\n" +
				"				aur.ResourceId,\r\n" +
				"				aur.ResourceUri,\r\n" +
				"				aur.ResourceCategory,\r\n" +
				"				aur.ResourceSubcategory,\r\n" +
				"				aur.ResourceName,\r\n" +
				"				aur.Unit,\r\n" +
				"				aur.Currency,\r\n" +
				"				aur.IsAccounted,\r\n" +
				"				asb.SubscriptionId\r\n" +
				"			) ConsumedData\r\n" +
				"		GROUP BY\r\n" +
				"			ConsumedData.SubscriptionId,\r\n" +
				"			ConsumedData.ResourceId,\r\n" +
				"			ConsumedData.ResourceUri,\r\n" +
				"			ConsumedData.Currency,\r\n" +
				"			ConsumedData.IsAccounted\r\n" +
				"		) U\r\n" +
				"\r\n" +
				"RETURN\r\n" +
				"GO\r\n" +
				"\r\n");
		}

		public override void Down()
		{
		}
	}
}
