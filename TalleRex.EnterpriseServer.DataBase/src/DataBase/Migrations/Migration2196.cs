/*
 * Gives Azure utilization records a per-subscription key. The script creates AzureSubscriptions,
 * where an identity Code numbers each distinct (OrganizationItemId, SubscriptionId) pair, seeded
 * from the GUIDs inside existing records' ResourceUri. It adds SubscriptionCode to
 * AzureUtilizationRecords with default 0 and copies codes into records still at 0. It then
 * redefines AddAzureUtilizationRecord to take @SubscriptionCode and match existing records by it.
 * The order matters: the backfill joins the new table, and the procedure reads the new column.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// A SubscriptionCode of 0 marks records the backfill has not matched. Records whose
    /// OrganizationItemId has no AzureSubscriptions row keep 0, and the backfill repeats only while
    /// some row is still 0.
    /// </summary>
    [Migration(2196, "#1545: Add SubscriptionCode to AzureUtilizationRecords")]
    public class Migration2196 : Migration
    {
        /// <summary>
        /// The GUID is cut from the text after '/subscriptions/'. CHARINDEX gives the position of
        /// the marker's first slash, and adding 15, the marker's length, lands on the first GUID
        /// character. Taking 36 characters covers a hyphenated GUID. Records without the marker are
        /// skipped, and seeding runs only when the table is first created.
        /// </summary>
        public override void Up()
        {
            // AddAzureUtilizationRecord compares against records with the same organization, code,
            // resource, exact start, end and URI. A is their summed accounted quantity and N an
            // unaccounted one. With only N, that row rises to @Quantity if larger. With only A, a
            // new row holds the excess: A 8 and @Quantity 10 inserts 2 and returns its identity.
            // With both, the unaccounted row becomes @Quantity minus A when A plus N is smaller.
            // With neither, a containing or contained interval raises an error; otherwise the full
            // record is inserted. Paths that insert nothing return 0.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureSubscriptions')
BEGIN
	CREATE TABLE [dbo].[AzureSubscriptions](
		[Code] [int] IDENTITY(1, 1) NOT NULL PRIMARY KEY,
		[OrganizationItemId] [int] NOT NULL,
		[SubscriptionId] [uniqueidentifier] NOT NULL
	)

	CREATE UNIQUE INDEX AzureSubscriptions_IX ON AzureSubscriptions (OrganizationItemId, SubscriptionId)

	BEGIN TRANSACTION;
		INSERT INTO [dbo].[AzureSubscriptions] (OrganizationItemId, SubscriptionId)
		SELECT DISTINCT OrganizationItemId, CAST (SUBSTRING(ResourceUri, CHARINDEX('/subscriptions/', ResourceUri)+15, 36) AS uniqueidentifier) AS SubscriptionId
		FROM AzureUtilizationRecords
		WHERE CHARINDEX('/subscriptions/', ResourceUri) > 0;
	COMMIT;
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'AzureUtilizationRecords' AND COLUMN_NAME='SubscriptionCode')
BEGIN
	BEGIN TRANSACTION;
	ALTER TABLE [dbo].[AzureUtilizationRecords] ADD SubscriptionCode int NOT NULL DEFAULT 0;
	COMMIT;
END
GO

IF EXISTS (SELECT 1 FROM AzureUtilizationRecords WHERE SubscriptionCode = 0)
BEGIN
	SET XACT_ABORT ON;
	BEGIN TRANSACTION;
	UPDATE [dbo].[AzureUtilizationRecords] 
		SET SubscriptionCode = azs.Code
	FROM [dbo].[AzureUtilizationRecords] aur
		JOIN AzureSubscriptions azs ON azs.OrganizationItemId=aur.OrganizationItemId 
	WHERE aur.SubscriptionCode = 0
	COMMIT;
END
GO

ALTER PROCEDURE [dbo].[AddAzureUtilizationRecord]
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
	@Unit nvarchar(50),
	@ResourceUri nvarchar(256),
	@Location nvarchar(50),
	@PartNumber nvarchar(50),
	@OrderNumber nvarchar(50),
	@AttributesObjectType nvarchar(50),
	@SubscriptionCode int
)
AS
	DECLARE @Id bigint
	SET @Id = 0
	DECLARE @QuantityExistingAndAccounted float
	DECLARE @QuantityExistingAndNotAccounted float

	SELECT @QuantityExistingAndAccounted = SUM(Quantity)
	FROM AzureUtilizationRecords 
	WHERE OrganizationItemId = @OrganizationItemId and SubscriptionCode = @SubscriptionCode and ResourceId = @ResourceId 
		and UsageStartTimeUtc = @UsageStartTimeUtc and UsageEndTimeUtc = @UsageEndTimeUtc and ResourceUri = @ResourceUri
		and IsAccounted = 1

	SELECT @QuantityExistingAndNotAccounted = Quantity
	FROM AzureUtilizationRecords 
	WHERE OrganizationItemId = @OrganizationItemId and SubscriptionCode = @SubscriptionCode and ResourceId = @ResourceId 
		and UsageStartTimeUtc = @UsageStartTimeUtc and UsageEndTimeUtc = @UsageEndTimeUtc and ResourceUri = @ResourceUri
		and IsAccounted = 0

	IF @QuantityExistingAndNotAccounted IS NOT NULL
		AND @QuantityExistingAndAccounted IS NULL
	BEGIN
		
		IF (@QuantityExistingAndNotAccounted) < @Quantity
			UPDATE AzureUtilizationRecords SET Quantity = @Quantity 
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
				INSERT INTO [dbo].[AzureUtilizationRecords] 
					(OrganizationItemId, UsageStartTimeUtc, UsageEndTimeUtc, ResourceId, ResourceName, ResourceCategory, ResourceSubcategory, 
					Quantity, 
					Unit, ResourceUri, Location, OrderNumber, PartNumber, AttributesObjectType, OriginTimeOffset, SubscriptionCode) 
				VALUES (@OrganizationItemId, @UsageStartTimeUtc, @UsageEndTimeUtc, @ResourceId, @ResourceName, @ResourceCategory, @ResourceSubcategory, 
					@Quantity - (@QuantityExistingAndAccounted), 
					@Unit, @ResourceUri, @Location, @OrderNumber, @PartNumber, @AttributesObjectType, @OriginTimeOffset, @SubscriptionCode)
	
				RETURN @@IDENTITY
			END
		END
		ELSE
		BEGIN
			
			IF (@QuantityExistingAndAccounted + @QuantityExistingAndNotAccounted) < @Quantity
				UPDATE AzureUtilizationRecords SET Quantity = @Quantity - @QuantityExistingAndAccounted
				WHERE OrganizationItemId = @OrganizationItemId and SubscriptionCode = @SubscriptionCode and ResourceId = @ResourceId 
					and UsageStartTimeUtc = @UsageStartTimeUtc and UsageEndTimeUtc = @UsageEndTimeUtc 
					and ResourceUri = @ResourceUri
					and IsAccounted = 0
		END

		RETURN @Id
	END

	IF EXISTS (SELECT Id FROM AzureUtilizationRecords WHERE OrganizationItemId = @OrganizationItemId and SubscriptionCode = @SubscriptionCode and ResourceId = @ResourceId 
		and (UsageStartTimeUtc <= @UsageStartTimeUtc and @UsageEndTimeUtc <= UsageEndTimeUtc) and ResourceUri = @ResourceUri)
	BEGIN
		
		RAISERROR ('Daily granulated data already exists. Not possible use Hourly granulation. Remove existing data if need.', 16, 1)
		RETURN @Id
	END

	IF EXISTS (SELECT Id FROM AzureUtilizationRecords WHERE OrganizationItemId = @OrganizationItemId and SubscriptionCode = @SubscriptionCode and ResourceId = @ResourceId 
		and (@UsageStartTimeUtc <= UsageStartTimeUtc and UsageEndTimeUtc <= @UsageEndTimeUtc) and ResourceUri = @ResourceUri)
	BEGIN
		
		RAISERROR ('Hourly granulated data already exists. Not possible use Daily granulation. Remove existing data if need.', 16, 1)
		RETURN @Id
	END

	INSERT INTO [dbo].[AzureUtilizationRecords] 
		(OrganizationItemId, UsageStartTimeUtc, UsageEndTimeUtc, ResourceId, ResourceName, ResourceCategory, ResourceSubcategory, Quantity, 
		Unit, ResourceUri, Location, OrderNumber, PartNumber, AttributesObjectType, OriginTimeOffset, SubscriptionCode) 
	VALUES (@OrganizationItemId, @UsageStartTimeUtc, @UsageEndTimeUtc, @ResourceId, @ResourceName, @ResourceCategory, @ResourceSubcategory, @Quantity, 
		@Unit, @ResourceUri, @Location, @OrderNumber, @PartNumber, @AttributesObjectType, @OriginTimeOffset, @SubscriptionCode)

	RETURN @@IDENTITY
GO
");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
