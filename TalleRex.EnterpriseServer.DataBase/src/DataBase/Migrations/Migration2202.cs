/*
 * Creates the storage and scheduling for utilization records: the AzurePlanUtilizationRecords
 * table, two indexes, the AddAzurePlanUtilizationRecord procedure that merges incoming usage into
 * the table, and a schedule task with its parameters and view configuration. The table, indexes
 * and task rows are each created behind NOT EXISTS checks. The procedure is dropped and recreated
 * on every run, so its definition here always replaces any earlier one. The procedure depends on
 * the IsAccounted flag: new rows get 0 from the column default, since none of its INSERTs set the
 * flag.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Rows that share OrganizationItemId, SubscriptionCode, ResourceId, UsageStartTimeUtc,
    /// UsageEndTimeUtc and ResourceUri form one usage key. IX_AzurePlanUtilizationRecords_Main
    /// indexes exactly those columns plus IsAccounted, which matches every WHERE clause in the
    /// procedure. IX_AzurePlanUtilizationRecords_IsAccouned indexes the flag alone.
    /// </summary>
    [FluentMigrator.Migration(2202, "#1545: Azure Plan Utilization records")]
    public class Migration2202 : FluentMigrator.Migration
    {
        /// <summary>
        /// The schedule task row names its handler by assembly-qualified type name, with RoleID 1.
        /// ParameterOrder numbers its parameters 1 to 3: EMAIL_ADDRESSES_TO_NOTIFY with no default,
        /// NOTIFY_ON_FAIL defaulting to true and NOTIFY_ON_SUCCESS defaulting to false. The
        /// parameters are inserted only inside the task row's guard, so an existing task keeps its
        /// parameters, while the ASP.NET view configuration row has its own guard.
        /// </summary>
        public override void Up()
        {
            // The procedure sums the key's accounted rows (SUM is NULL if there are none), reads
            // its unaccounted row, and compares both with the incoming Quantity. With only an
            // unaccounted row it raises that row when the new value is larger: stored 5 and
            // incoming 8 gives 8, while incoming 3 changes nothing. With only accounted rows it
            // inserts the surplus: accounted 10 and incoming 14 inserts 4, with the BillingTotal
            // difference. With both, when 10 + 3 < 16 the unaccounted row becomes 6. With neither
            // it inserts the full row. Inserts return @@IDENTITY and all other paths return 0.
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

        /// <summary>
        /// Runs no statements, so migrating down past this version leaves the table, indexes,
        /// procedure and task rows in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
