/*
 * Adds storage for Azure plan utilization records: a table, two nonclustered indexes, the
 * AddAzurePlanUtilizationRecord procedure that writes to the table, and a scheduled task with
 * three parameters and an ASP.NET view control. The procedure is the write path. It groups rows by
 * organization item, subscription code, resource id, usage window and resource URI, and splits
 * them by IsAccounted. Rows already accounted stay untouched, while the single unaccounted row
 * absorbs later increases. The table, indexes and task rows are each created only when missing;
 * the procedure is always dropped and recreated.
 */
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;
    
    /// <summary>
    /// FluentMigrator applies version 2202 once, after 2201. The GO lines split the script into
    /// batches, which SQL Server needs because CREATE PROCEDURE must be the first statement of its
    /// batch.
    /// </summary>
    [Migration(2202, "#1545: Azure Plan Utilization records")]
    public class Migration2202 : Migration
    {
        /// <summary>
        /// The Main index leads with the six columns the procedure filters on, followed by
        /// IsAccounted, matching the order of its lookups and updates. The second index covers
        /// IsAccounted alone. The schedule task block inserts the task and its three parameters
        /// together, and only when the task id is absent, so an existing task row keeps whatever
        /// parameters it already has. The parameters are ordered 1 to 3: no default notification
        /// address, NOTIFY_ON_FAIL 'true' and NOTIFY_ON_SUCCESS 'false'. TaskType holds an
        /// assembly-qualified name: the type, then a comma, then the assembly.
        /// </summary>
        public override void Up()
        {
            // AddAzurePlanUtilizationRecord keeps the stored total for a key equal to the highest
            // quantity reported. It sums accounted rows into A and reads the unaccounted row into
            // N; each stays NULL when no row matches. Example: with A = 10 (billing 5) and no N, a
            // call with 14 and 7 inserts an unaccounted row of 4 and 2 and returns its identity. A
            // later call with 15 and 7.5 finds 10 + 4 < 15 and updates that row to 5 and 2.5. A
            // call with 12 changes nothing. Updates and no-op calls return 0.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzurePlanUtilizationRecords')
BEGIN
	CREATE TABLE [dbo].[AzurePlanUtilizationRecords](
		[Id] [bigint] IDENTITY(1,1) NOT NULL PRIMARY KEY,
		[OrganizationItemId] [int] NOT NULL,
		[SubscriptionCode] [int] NOT NULL,
		[UsageStartTimeUtc] [datetime] NOT NULL,
		[UsageEndTimeUtc] [datetime] NOT NULL,
		[OriginTimeOffset] [float] NOT NULL,
		[ResourceId] [nvarchar](36) NOT NULL,
		[ResourceName] [nvarchar](256) NOT NULL,
		[ResourceCategory] [nvarchar](256) NOT NULL,
		[ResourceSubcategory] [nvarchar](256) NOT NULL,
		[Quantity] [float] NOT NULL,
		[BillingTotal] [float] NOT NULL,
		[Unit] [nvarchar](50) NOT NULL,
		[ResourceUri] [nvarchar](256) NOT NULL,
		[Location] [nvarchar](50) NOT NULL,
		[PartNumber] [nvarchar](50) NOT NULL,
		[OrderNumber] [nvarchar](50) NOT NULL,
		[AttributesObjectType] [nvarchar](50) NOT NULL,
		[IsAccounted] [bit] NOT NULL DEFAULT 0
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_AzurePlanUtilizationRecords_Main')
BEGIN
	CREATE NONCLUSTERED INDEX [IX_AzurePlanUtilizationRecords_Main] ON [dbo].[AzurePlanUtilizationRecords]
	(
		[OrganizationItemId] ASC,
		[SubscriptionCode] ASC,
		[UsageStartTimeUtc] ASC,
		[UsageEndTimeUtc] ASC,
		[ResourceId] ASC,
		[ResourceUri] ASC,
		[IsAccounted] ASC
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_AzurePlanUtilizationRecords_IsAccouned')
BEGIN
	CREATE NONCLUSTERED INDEX [IX_AzurePlanUtilizationRecords_IsAccouned] ON [dbo].[AzurePlanUtilizationRecords]
	(
		[IsAccounted] ASC
	)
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
	@SubscriptionCode int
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
					Unit, ResourceUri, Location, OrderNumber, PartNumber, AttributesObjectType, OriginTimeOffset, SubscriptionCode) 
				VALUES (@OrganizationItemId, @UsageStartTimeUtc, @UsageEndTimeUtc, @ResourceId, @ResourceName, @ResourceCategory, @ResourceSubcategory, 
					@Quantity - (@QuantityExistingAndAccounted), @BillingTotal - (@BillingTotalExistingAndAccounted),
					@Unit, @ResourceUri, @Location, @OrderNumber, @PartNumber, @AttributesObjectType, @OriginTimeOffset, @SubscriptionCode)
	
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
		Unit, ResourceUri, Location, OrderNumber, PartNumber, AttributesObjectType, OriginTimeOffset, SubscriptionCode) 
	VALUES (@OrganizationItemId, @UsageStartTimeUtc, @UsageEndTimeUtc, @ResourceId, @ResourceName, @ResourceCategory, @ResourceSubcategory, @Quantity, @BillingTotal,
		@Unit, @ResourceUri, @Location, @OrderNumber, @PartNumber, @AttributesObjectType, @OriginTimeOffset, @SubscriptionCode)

	RETURN @@IDENTITY
GO

IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_AZURE_PLAN_UTILIZATION_RECORDS_UPDATE')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_AZURE_PLAN_UTILIZATION_RECORDS_UPDATE', 'TalleRex.EnterpriseServer.AzurePlanUtilizationRecordsUpdateTask, TalleRex.EnterpriseServer.Code', 1);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_AZURE_PLAN_UTILIZATION_RECORDS_UPDATE', 'EMAIL_ADDRESSES_TO_NOTIFY', 'String', NULL, 1);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_AZURE_PLAN_UTILIZATION_RECORDS_UPDATE', 'NOTIFY_ON_FAIL', 'Boolean', 'true', 2);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_AZURE_PLAN_UTILIZATION_RECORDS_UPDATE', 'NOTIFY_ON_SUCCESS', 'Boolean', 'false', 3);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_AZURE_PLAN_UTILIZATION_RECORDS_UPDATE')
BEGIN
	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) 
	VALUES ('SCHEDULE_TASK_AZURE_PLAN_UTILIZATION_RECORDS_UPDATE', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/AzurePlanUtilizationRecordsUpdate.ascx');
END
GO
");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
