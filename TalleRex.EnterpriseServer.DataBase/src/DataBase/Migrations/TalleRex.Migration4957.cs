/*
 * Redefines four procedures with CREATE OR ALTER, each in its own GO-separated batch, because a
 * procedure definition must start its batch. The SET ANSI_NULLS and QUOTED_IDENTIFIER lines run
 * first because SQL Server stores those settings with each procedure when it is created.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// GetPackageAddon, DeletePackageAddon, UpdatePackageAddon and
	/// DeleteAuditLogRecords raised their "not allowed" error and then carried on.
	/// Every body reads the owning package or a dbo.Users row, so
	/// a caller the check rejected still received a response. Each body now stops
	/// after the error. The check is the one each procedure already ran.
	/// </summary>
	[Migration(4957, "#16974 GetPackageAddon reads the add-on package, package add-on and audit log procedures stop after a failed actor check")]
	public class Migration4957 : Migration
	{
		/// <summary>
		/// The three add-on procedures find the package through the add-on row before checking
		/// rights. GetPackageAddon sets IsEcommerceManaged to 1 when an unarchived EcSubscriptions
		/// row matches both the package and the add-on. DeletePackageAddon detaches matching
		/// subscriptions, stamps their ArchivedAt, and deletes the add-on inside one transaction,
		/// so both changes commit together.
		/// </summary>
		public override void Up()
		{
			// UpdatePackageAddon always returns the parent package's GetPackageExceedingQuotas
			// rows with QuotaValue above 0. If any exist, it rolls back, so the caller sees which
			// quotas block the change and the add-on keeps its old values. DeleteAuditLogRecords
			// zeroes @RecordsCount first, so a rejected call reports 0. It then deletes 1000 rows
			// at a time, pausing one second after each full batch, until a batch deletes fewer.
			// For example, 2500 matches give batches of 1000, 1000 and 500, a total of 2500, and
			// two pauses. An empty string, 0, or a negative severity leaves that filter off. An
			// administrator (RoleId 1) also removes rows with no existing user.
			Execute.Sql(@"
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE OR ALTER PROCEDURE [dbo].[GetPackageAddon]
(
	@ActorID int,
	@PackageAddonID int
)
AS

-- check rights
DECLARE @PackageID int
SELECT @PackageID = PackageID FROM PackageAddons
WHERE PackageAddonID = @PackageAddonID

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

SELECT
	PA.PackageAddonID,
	PA.PackageID,
	PlanID,
	PurchaseDate,
	Quantity,
	StatusID,
	Comments,
	CAST(CASE WHEN EcSubscriptions.Id IS NULL THEN 0 ELSE 1 END as bit) as IsEcommerceManaged
FROM PackageAddons AS PA
LEFT JOIN EcSubscriptions ON PA.PackageID = EcSubscriptions.PackageId AND PA.PackageAddonID = EcSubscriptions.PackageAddonID AND EcSubscriptions.ArchivedAt IS NULL
WHERE PA.PackageAddonID = @PackageAddonID
RETURN
GO

CREATE OR ALTER PROCEDURE [dbo].[DeletePackageAddon]
(
	@ActorID int,
	@PackageAddonID int
)
AS
BEGIN
	DECLARE @PackageID int
	SELECT @PackageID = PackageID FROM PackageAddons
	WHERE PackageAddonID = @PackageAddonID

	-- check rights
	IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
	BEGIN
		RAISERROR('You are not allowed to access this package', 16, 1)
		RETURN
	END

	-- delete record
	BEGIN TRAN

		-- update EcSubscriptions
		UPDATE EcSubscriptions SET PackageAddonId = NULL, ArchivedAt=GetDate() WHERE PackageAddonId = @PackageAddonID;

		DELETE FROM PackageAddons
		WHERE PackageAddonID = @PackageAddonID

	COMMIT TRAN

	RETURN
END
GO

CREATE OR ALTER PROCEDURE [dbo].[UpdatePackageAddon]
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

CREATE OR ALTER PROCEDURE [dbo].[DeleteAuditLogRecords]
(
    @RecordsCount int output,
    @ActorId int,
    @UserId int,
    @ItemId int,
    @ItemName nvarchar(100),
    @StartDate [datetimeoffset](7),
    @EndDate [datetimeoffset](7),
    @SeverityId int,
    @SourceName varchar(100),
    @TaskName varchar(100)
)
AS

SET @RecordsCount = 0

IF dbo.CheckActorUserRights(@ActorId, @UserId) = 0
BEGIN
    RAISERROR('You are not allowed to access this account', 16, 1)
    RETURN
END

DECLARE @IsAdmin bit
SET @IsAdmin = 0
IF EXISTS(SELECT UserId FROM Users WHERE UserId = @ActorId AND RoleId = 1)
SET @IsAdmin = 1

DECLARE @count int;
WHILE (1=1)
BEGIN
    DELETE TOP(1000) FROM AuditLog
    WHERE(dbo.CheckUserParent(@UserId, UserId) = 1 OR ((UserId IS NULL OR NOT EXISTS(SELECT U.UserID FROM Users AS U WHERE U.UserID = AuditLog.UserId)) AND @IsAdmin = 1))
    AND StartDate BETWEEN @StartDate AND @EndDate
    AND((@SourceName = '') OR (@SourceName <> '' AND SourceName = @SourceName))
    AND((@TaskName = '') OR (@TaskName <> '' AND TaskName = @TaskName))
    AND((@ItemId = 0) OR (@ItemId > 0 AND ItemId = @ItemId))
    AND((@ItemName = '') OR (@ItemName <> '' AND ItemName LIKE @ItemName) OR (@itemName = '__BLANK' AND ItemName = ''))
    AND((@SeverityId < 0) OR (@SeverityId >= 0 AND @SeverityId = SeverityId))

    SET @count = @@rowcount;
    SET @RecordsCount = @RecordsCount + @count;
    IF @count < 1000
        BREAK;
    WAITFOR DELAY '00:00:01';
END;

RETURN
GO
");
		}

		public override void Down() => throw new NotImplementedException();
	}
}
