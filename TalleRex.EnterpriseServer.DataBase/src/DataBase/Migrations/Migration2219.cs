/*
 * Schema migration that adds a RateOfPartnerEarnedCredit money column to
 * AzurePlanUtilizationRecords and recreates the AddAzurePlanUtilizationRecord procedure so that
 * the rate is stored on each row it inserts. Up sends the whole script in one Execute.Sql call.
 * The procedure merges an incoming usage figure against rows already stored for the same
 * organization, subscription, resource, URI and usage window, and treats rows differently by their
 * IsAccounted flag.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator orders migrations by the version number 2219 and records it once it has been
    /// applied, so Up runs once per database.
    /// </summary>
    [Migration(2219, "#1545 RateOfPartnerEarnedCredit")]
    public class Migration2219 : Migration
    {
        /// <summary>
        /// The column add is guarded by an information_schema check, so running the script again
        /// leaves an existing column untouched, and NOT NULL with DEFAULT 0.15 gives every existing
        /// row the value 0.15.
        /// </summary>
        public override void Up()
        {
   
            // The procedure is dropped and recreated in separate GO batches because CREATE
            // PROCEDURE must open its batch. It sums accounted rows and reads the unaccounted row,
            // then branches. If there is only an unaccounted row, that row is raised to the new
            // totals when its quantity is lower, and the procedure returns 0. If there are only
            // accounted rows, a new row holds the remainder: sums of 10 and 5 with input 14 and 7
            // insert 4 and 2, and the procedure returns @@IDENTITY. If there are both, the
            // unaccounted row becomes input minus accounted when the combined quantity is lower.
            // If nothing matches, the full figures are inserted.
            Execute.Sql(
                @"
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
        /// Down makes no changes, so migrating back below 2219 keeps both the column and the
        /// recreated procedure.
        /// </summary>
        public override void Down()
        {
        }
    }
}
