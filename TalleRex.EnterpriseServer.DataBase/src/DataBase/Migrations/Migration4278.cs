/*
 * Adds a nullable Ticket column to package add-ons and their history, carries it through the
 * procedures that write and read them, and redefines the DeviceFull view. Up runs one script split
 * into batches by GO, so each ALTER PROCEDURE or ALTER VIEW begins its own batch as SQL Server
 * requires. The sys.columns checks, joined to user tables of type 'U', make each ALTER TABLE skip
 * when Ticket already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// AddPackageAddon and UpdatePackageAddon both check the actor's rights, then write the add-on
    /// inside a transaction. Each returns, as a result set, every quota of the parent package that
    /// GetPackageExceedingQuotas reports with QuotaValue above 0. If that set has any row, the
    /// write is rolled back: a row with QuotaValue 2 undoes it, while rows with 0 are filtered out.
    /// UpdatePackageAddon first reads PackageID from the existing add-on, so rights are checked
    /// against that add-on's own package.
    /// </summary>
    [Migration(4278, "#12161, #12160")]
    public class Migration4278 : Migration
    {
        public override void Up()
        {
            // DeviceFull pairs each device with the DeviceUsers rows holding that device's latest
            // LastHeartbeat. They are joined only when that heartbeat is not older than the
            // device's own. For example, a device heartbeat of 10:00 with users at 9:00 and 10:05
            // picks the 10:05 user. If the latest were 9:55, no user is joined and CurrentUser is
            // NULL. Two users tied on the latest heartbeat yield two rows. Devices without a
            // ServiceItems row are dropped, and a device stays only if DeviceInfo.Info is set or a
            // user was joined. NOLOCK reads may include uncommitted rows.
            Execute.Sql(
@"
IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND OBJS.name='PackageAddonsHistory' AND COLS.name='Ticket')
BEGIN
	ALTER TABLE [dbo].PackageAddonsHistory ADD [Ticket] nvarchar(max) NULL;
END
GO

IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND OBJS.name='PackageAddons' AND COLS.name='Ticket')
BEGIN
	ALTER TABLE [dbo].PackageAddons ADD [Ticket] nvarchar(max) NULL;
END
GO

ALTER PROCEDURE AddPackageAddon
(
	@ActorID int,
	@PackageAddonID int OUTPUT,
	@PackageID int,
	@PlanID int,
	@Quantity int,
	@StatusID int,
	@PurchaseDate datetime,
	@Comments ntext,
	@Ticket nvarchar(max)
)
AS

-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

BEGIN TRAN

DECLARE @ParentPackageID int
SELECT @ParentPackageID = ParentPackageID FROM Packages
WHERE PackageID = @PackageID

-- insert record
INSERT INTO PackageAddons
(
	PackageID,
	PlanID,
	PurchaseDate,
	Quantity,
	StatusID,
	Comments,
	Ticket
)
VALUES
(
	@PackageID,
	@PlanID,
	@PurchaseDate,
	@Quantity,
	@StatusID,
	@Comments,
	@Ticket
)

SET @PackageAddonID = SCOPE_IDENTITY()

DECLARE @ExceedingQuotas AS TABLE (QuotaID int, QuotaName nvarchar(50), QuotaValue int)
INSERT INTO @ExceedingQuotas
SELECT * FROM dbo.GetPackageExceedingQuotas(@ParentPackageID) WHERE QuotaValue > 0

SELECT * FROM @ExceedingQuotas

IF EXISTS(SELECT * FROM @ExceedingQuotas)
BEGIN
	ROLLBACK TRAN
	RETURN
END

COMMIT TRAN
RETURN
GO

ALTER PROCEDURE UpdatePackageAddon
(
	@ActorID int,
	@PackageAddonID int,
	@PlanID int,
	@Quantity int,
	@PurchaseDate datetime,
	@StatusID int,
	@Comments ntext,
	@Ticket nvarchar(max)
)
AS

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM PackageAddons
WHERE PackageAddonID = @PackageAddonID

-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

BEGIN TRAN

DECLARE @ParentPackageID int
SELECT @ParentPackageID = ParentPackageID FROM Packages
WHERE PackageID = @PackageID

-- update record
UPDATE PackageAddons SET
	PlanID = @PlanID,
	Quantity = @Quantity,
	PurchaseDate = @PurchaseDate,
	StatusID = @StatusID,
	Comments = @Comments,
	Ticket = @Ticket
WHERE PackageAddonID = @PackageAddonID

DECLARE @ExceedingQuotas AS TABLE (QuotaID int, QuotaName nvarchar(50), QuotaValue int)
INSERT INTO @ExceedingQuotas
SELECT * FROM dbo.GetPackageExceedingQuotas(@ParentPackageID) WHERE QuotaValue > 0

SELECT * FROM @ExceedingQuotas

IF EXISTS(SELECT * FROM @ExceedingQuotas)
BEGIN
	ROLLBACK TRAN
	RETURN
END

COMMIT TRAN

RETURN
GO

ALTER PROCEDURE [dbo].[AddPackageAddonHistory]
(
	@PackageID int,
    @PackageAddonID int,
	@PlanID int,
    @AddonName nvarchar(512),
    @Quantity int,
    @PurchaseDate datetime,
    @Comments ntext,
    @StatusID int,
    @EcommerceManaged bit,
    @ActionId int,
    @IsNotificationProcessed bit,
    @ModifiedBy int,
    @ModifiedByFullName nvarchar(512),
	@Ticket nvarchar(max)
)
AS
BEGIN
	INSERT INTO [dbo].[PackageAddonsHistory]
           ([PackageID]
           ,[PackageAddonID]
		   ,[PlanID]
           ,[AddonName]
           ,[Quantity]
           ,[PurchaseDate]
           ,[Comments]
           ,[StatusID]
           ,[EcommerceManaged]
           ,[ActionId]
           ,[IsNotificationProcessed]
           ,[ModifiedBy]
           ,[ModifiedByFullName]
           ,[ModifiedDate]
		   ,[Ticket])
     VALUES
           (@PackageID
			,@PackageAddonID
			,@PlanID
			,@AddonName
			,@Quantity
			,@PurchaseDate
			,@Comments
			,@StatusID
			,@EcommerceManaged
			,@ActionId
			,@IsNotificationProcessed
			,@ModifiedBy
			,@ModifiedByFullName
			,GETDATE()
			,@Ticket)
END
GO

ALTER PROCEDURE [dbo].[GetPackageAddonsHistory]
(
	@PackageID int,
	@IsNotificationProcessed bit
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT p.[Id]
		,p.[PackageID]
		,p.[PackageAddonID]
		,p.[PlanID]
		,CASE 
			WHEN hp.PlanID IS NULL THEN p.[AddonName] COLLATE Latin1_General_CI_AS
			ELSE hp.PlanName
		END AS [AddonName]
		,p.[Quantity]
		,p.[PurchaseDate]
		,p.[Comments]
		,p.[StatusID]
		,p.[EcommerceManaged]
		,p.[ActionId]
		,p.[IsNotificationProcessed]
		,p.[ModifiedBy]
		,CASE 
			WHEN p.ModifiedBy IS NULL THEN p.[ModifiedByFullName] COLLATE Latin1_General_CI_AS
			WHEN u.UserID IS NULL THEN p.[ModifiedByFullName] COLLATE Latin1_General_CI_AS
			ELSE u.FullName 
		END AS [ModifiedByFullName]
		,p.[ModifiedDate]
		,p.[Ticket]
	FROM [dbo].[PackageAddonsHistory] p
	LEFT JOIN UsersDecrypted u ON p.ModifiedBy = u.UserID
	LEFT JOIN HostingPlans hp ON p.PlanID = hp.PlanID
	WHERE p.[PackageID] = @PackageID 
	AND (@IsNotificationProcessed IS NULL OR p.IsNotificationProcessed = @IsNotificationProcessed)
	ORDER BY p.[ModifiedDate] DESC, p.[ID] DESC

	EXEC CloseCYNEDEXKey
END
GO

ALTER PROCEDURE [dbo].[GetPackageAddonHistorySingleLatest]
(
	@PackageID int,
	@PackageAddonID int,
	@IsNotificationProcessed bit
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT TOP 1 p.[Id]
		,p.[PackageID]
		,p.[PackageAddonID]
		,p.[PlanID]
		,CASE 
			WHEN hp.PlanID IS NULL THEN p.[AddonName] COLLATE Latin1_General_CI_AS
			ELSE hp.PlanName
		END AS [AddonName]
		,p.[Quantity]
		,p.[PurchaseDate]
		,p.[Comments]
		,p.[StatusID]
		,p.[EcommerceManaged]
		,p.[ActionId]
		,p.[IsNotificationProcessed]
		,p.[ModifiedBy]
		,CASE 
			WHEN p.ModifiedBy IS NULL THEN p.[ModifiedByFullName] COLLATE Latin1_General_CI_AS
			WHEN u.UserID IS NULL THEN p.[ModifiedByFullName] COLLATE Latin1_General_CI_AS
			ELSE u.FullName 
		END AS [ModifiedByFullName]
		,p.[ModifiedDate]
		,p.[Ticket]
	FROM [dbo].[PackageAddonsHistory] p
	LEFT JOIN UsersDecrypted u ON p.ModifiedBy = u.UserID
	LEFT JOIN HostingPlans hp ON p.PlanID = hp.PlanID
	WHERE p.[PackageID] = @PackageID 
	AND p.[PackageAddonID] = @PackageAddonID
	AND (@IsNotificationProcessed IS NULL OR p.IsNotificationProcessed = @IsNotificationProcessed)
	ORDER BY p.[ModifiedDate] DESC, p.[ID] DESC

	EXEC CloseCYNEDEXKey
END
GO

ALTER VIEW [dbo].[DeviceFull]
AS
SELECT 
	D.*,
	DU.ID as DeviceUserId,
	DU.Name as DeviceUser,
	DU.AccountID as CurrentUserId,
	CurrentUser = EA.DisplayName,
	UserItemID = EA.ItemID,
	DI.AgentVersion,
	DI.LowestDiskFreeSpace,
	DI.IsFirewallOptimal,
	DI.IsAntivirusOptimal,
	DI.IsOperationSystemMeetSla,
	DI.CriticalUpdatesEarliestDate,
	DI.HasOptionalUpdate,
	DI.AzureAdJoined,
	DI.ExternalIp,
	DI.ExternalIpV6,
	DI.OsCaption,
	DI.OsBuildNumber,
	DI.ScreenConnectId
FROM Device D WITH (NOLOCK)
JOIN DeviceInfo DI WITH(NOLOCK) ON DI.Id = D.ID
JOIN ServiceItems SI ON SI.ItemID = D.ItemID
LEFT JOIN
(SELECT DU.*
	FROM DeviceUsers DU  WITH (NOLOCK)
	JOIN (SELECT DU.DeviceId, MAX(DU.LastHeartbeat) as LastHeartbeat
	FROM DeviceUsers DU WITH (NOLOCK)
	GROUP BY DeviceId) DUG
	ON DUG.DeviceId = DU.DeviceId AND DUG.LastHeartbeat = DU.LastHeartbeat
) DU ON D.ID = DU.DeviceId AND DU.LastHeartbeat >= D.LastHeartbeat
LEFT JOIN ExchangeAccounts EA  WITH(NOLOCK) on EA.AccountID = DU.AccountID
WHERE DI.Info IS NOT NULL OR DU.ID IS NOT NULL
GO

");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
