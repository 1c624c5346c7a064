/*
 * Adds a RateOfPartnerEarnedCredit money column to AzurePlanUtilizationRecords and recreates
 * AddAzurePlanUtilizationRecord so that it takes and stores that rate. The column is added only
 * when information_schema shows it missing, and NOT NULL DEFAULT 0.15 fills the existing rows. The
 * procedure is dropped first because CREATE PROCEDURE fails when the name already exists. Records
 * match on organization, subscription code, resource id, usage start and end, and resource URI,
 * and IsAccounted splits the matches.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order, so Version._2219 runs after
    /// 2217 and before 2220.
    /// </summary>
    [Migration((long) Version._2219, "#1545 RateOfPartnerEarnedCredit")]
    public class Migration2219 : Migration
    {
        public override void Up()
        {
            // With no match, a full row is inserted and @@IDENTITY is returned. If only an
            // unaccounted row exists, say Quantity 8, a call with 12 sets it to 12 with the new
            // BillingTotal. If only accounted rows exist, summing Quantity 10 and BillingTotal 5,
            // a call with 14 and 7 inserts a delta row of 4 and 2. With accounted 10 plus
            // unaccounted 3, a call with 15 sets the unaccounted row to 5, which is the call minus
            // the accounted sum. In these update cases the procedure returns 0.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'AzurePlanUtilizationRecords' AND COLUMN_NAME='RateOfPartnerEarnedCredit')
BEGIN
	BEGIN TRANSACTION;
	ALTER TABLE [dbo].[AzurePlanUtilizationRecords] ADD RateOfPartnerEarnedCredit money NOT NULL DEFAULT 0.15;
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
	@Currency nvarchar(10) = 'USD',
	@RateOfPartnerEarnedCredit money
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
					Unit, ResourceUri, [Location], OrderNumber, PartNumber, AttributesObjectType, OriginTimeOffset, SubscriptionCode, Currency, RateOfPartnerEarnedCredit) 
				VALUES (@OrganizationItemId, @UsageStartTimeUtc, @UsageEndTimeUtc, @ResourceId, @ResourceName, @ResourceCategory, @ResourceSubcategory, 
					@Quantity - (@QuantityExistingAndAccounted), @BillingTotal - (@BillingTotalExistingAndAccounted),
					@Unit, @ResourceUri, @Location, @OrderNumber, @PartNumber, @AttributesObjectType, @OriginTimeOffset, @SubscriptionCode, @Currency, @RateOfPartnerEarnedCredit)
	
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
		Unit, ResourceUri, [Location], OrderNumber, PartNumber, AttributesObjectType, OriginTimeOffset, SubscriptionCode, Currency, RateOfPartnerEarnedCredit) 
	VALUES (@OrganizationItemId, @UsageStartTimeUtc, @UsageEndTimeUtc, @ResourceId, @ResourceName, @ResourceCategory, @ResourceSubcategory, @Quantity, @BillingTotal,
		@Unit, @ResourceUri, @Location, @OrderNumber, @PartNumber, @AttributesObjectType, @OriginTimeOffset, @SubscriptionCode, @Currency, @RateOfPartnerEarnedCredit)

	RETURN @@IDENTITY
GO
");
        }

        /// <summary>
        /// Down is empty, so a rollback keeps both the column and the recreated procedure.
        /// </summary>
        public override void Down()
        {
        }
    }
}
