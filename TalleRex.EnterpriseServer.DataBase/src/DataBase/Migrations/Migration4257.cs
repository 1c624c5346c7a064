/*
 * Rewrites, through raw T-SQL, a per-package quota cache: a procedure that fills
 * CacheAllocatedQuotas with one row per quota for a package, the function that computes each value
 * and reads the cache first, and five triggers. The triggers empty the whole cache after any
 * insert, update or delete on Quotas, Packages, PackageQuotas, PackageAddons or HostingPlanQuotas,
 * which are the tables the function reads. After that, the next call to the procedure for a
 * package finds no rows and rebuilds them. Up runs one of two scripts that differ only in the WITH
 * (SNAPSHOT) hints on CacheAllocatedQuotas.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// FluentMigrator applies migrations in ascending version order, so this runs before
	/// Migration4258, which alters the same five triggers again.
	/// </summary>
	[Migration(4257, "#11958: [Db Optimization] Triggers for CacheAllocatedQuotas")]
	public class Migration4257 : Migration
	{
		/// <summary>
		/// Only ALTER statements are issued, so the procedure, function and triggers must already
		/// exist when this runs. Each ALTER must be the first statement in its batch, which is why
		/// the scripts separate them with GO lines.
		/// </summary>
		public override void Up()
		{
			// When memory-optimized tables are supported, every read, insert and delete on
			// CacheAllocatedQuotas carries WITH (SNAPSHOT). That is the isolation hint SQL Server
			// accepts for a memory-optimized table accessed from interpreted T-SQL inside a
			// transaction, such as a trigger's. Otherwise the hint-free script in the else branch
			// runs. Any logic change to one script must be repeated in the other.
			if (MigrationHelper.SupportsMemoryTables(this))
			{
				// GetPackageAllocatedQuota returns a cached value if present; otherwise it starts
				// at 1 for quota type 1 and -1 (unlimited) for others, then walks up
				// ParentPackageID. Each level takes PackageQuotas when OverrideQuotas is 1, else
				// the plan value (missing is 0) plus active add-ons: type 1 becomes 1 if add-ons
				// sum positive, type 4 takes the larger of plan and biggest add-on, others add
				// value times quantity, and any negative gives -1. A 0 or missing value returns 0
				// at once; numeric levels keep the smallest non-unlimited value. Example: plan 10
				// plus add-on 5 with quantity 2 gives 20, then a parent of 15 gives 15.
				Execute.Sql(@"
ALTER PROCEDURE [dbo].[MakeCacheAllocatedQuotas] (
	@PackageID int
)
AS

BEGIN TRY

IF @PackageId IS NOT NULL AND NOT EXISTS (SELECT * FROM CacheAllocatedQuotas WITH (SNAPSHOT) WHERE PackageId = @PackageId)
BEGIN	
	INSERT INTO CacheAllocatedQuotas WITH (SNAPSHOT) ([PackageId],[QuotaId],[QuotaValue])
	SELECT @PackageID, Q.QuotaID, dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID) 
	FROM Quotas as Q
END
END TRY 
BEGIN CATCH
	delete CacheAllocatedQuotas WITH (SNAPSHOT) WHERE [PackageId] = @PackageID;
END CATCH

RETURN
GO

ALTER FUNCTION [dbo].[GetPackageAllocatedQuota]
(
	@PackageID int,
	@QuotaID int
)
RETURNS int
AS
BEGIN

DECLARE @Result int

SET @Result = (SELECT QuotaValue FROM CacheAllocatedQuotas WITH (SNAPSHOT) WHERE PackageId = @PackageId AND QuotaId = @QuotaID)

if (@Result is not null)
	Return @Result
	
DECLARE @QuotaTypeID int
SELECT @QuotaTypeID = QuotaTypeID FROM Quotas
WHERE QuotaID = @QuotaID

IF @QuotaTypeID = 1
	SET @Result = 1 -- enabled
ELSE
	SET @Result = -1 -- unlimited

DECLARE @PID int, @ParentPackageID int
SET @PID = @PackageID

DECLARE @OverrideQuotas bit

WHILE 1 = 1
BEGIN

	DECLARE @QuotaValue int

	-- get package info
	SELECT
		@ParentPackageID = ParentPackageID,
		@OverrideQuotas = OverrideQuotas
	FROM Packages WHERE PackageID = @PID

	SET @QuotaValue = NULL
	
	IF @ParentPackageID IS NULL 
	BEGIN
		SET @PID = 1;
	END

	-- check the current package
	IF @OverrideQuotas = 1
		SELECT @QuotaValue = QuotaValue FROM PackageQuotas WHERE QuotaID = @QuotaID AND PackageID = @PID
	ELSE
	BEGIN
		SELECT @QuotaValue = HPQ.QuotaValue FROM Packages AS P
		INNER JOIN HostingPlanQuotas AS HPQ ON P.PlanID = HPQ.PlanID
		WHERE HPQ.QuotaID = @QuotaID AND P.PackageID = @PID

		IF @QuotaValue IS NULL
		SET @QuotaValue = 0

		-- check package addons
		DECLARE @QuotaAddonValue int
		DECLARE @HasUnlimitedAddon int
		DECLARE @QuotaAddonMaxValue int
		SELECT
			@QuotaAddonValue = SUM(HPQ.QuotaValue * PA.Quantity),
			@HasUnlimitedAddon = MIN(HPQ.QuotaValue),
			@QuotaAddonMaxValue = MAX(HPQ.QuotaValue)
		FROM PackageAddons AS PA
		INNER JOIN HostingPlanQuotas AS HPQ ON PA.PlanID = HPQ.PlanID
		WHERE PA.PackageID = @PID AND HPQ.QuotaID = @QuotaID AND PA.StatusID = 1 -- active

		-- process bool quota
		IF @QuotaAddonValue IS NOT NULL
		BEGIN
			IF @QuotaTypeID = 1
			BEGIN
				IF @QuotaAddonValue > 0 AND @QuotaValue = 0 -- enabled
				SET @QuotaValue = 1
			END
			ELSE
			BEGIN -- numeric quota
				IF @QuotaTypeID = 4
				BEGIN
					IF @QuotaAddonValue < 0 OR @QuotaValue < 0 OR @HasUnlimitedAddon < 0 -- unlimited
						SET @QuotaValue = -1
					ELSE
						IF @QuotaAddonMaxValue>@QuotaValue SET @QuotaValue = @QuotaAddonMaxValue
				END
				ELSE
				BEGIN
					IF @QuotaAddonValue < 0 OR @QuotaValue < 0 OR @HasUnlimitedAddon < 0 -- unlimited
						SET @QuotaValue = -1
					ELSE
						SET @QuotaValue = @QuotaValue + @QuotaAddonValue
				END
			END
		END
	END

	-- process bool quota
	IF @QuotaTypeID = 1
	BEGIN
		IF @QuotaValue = 0 OR @QuotaValue IS NULL -- disabled
		BEGIN
			SET @Result = 0
			RETURN @Result
		END
	END
	ELSE
	BEGIN -- numeric quota
		IF @QuotaValue = 0 OR @QuotaValue IS NULL -- zero quantity
		BEGIN
			SET @Result = 0
			RETURN @Result
		END

		IF (@QuotaValue <> -1 AND @Result = -1) OR (@QuotaValue < @Result AND @QuotaValue <> -1)
			SET @Result = @QuotaValue
	END

	IF @ParentPackageID IS NULL -- exit from the loop
	BEGIN
		RETURN @Result
	END 

	SET @PID = @ParentPackageID
END -- end while

RETURN @Result
END
GO


ALTER TRIGGER [dbo].[CacheAllocatedQuotaQuotaTrigger]  
ON dbo.Quotas  
AFTER INSERT, UPDATE, DELETE   
AS  
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas WITH (SNAPSHOT)
GO  

ALTER TRIGGER [dbo].[CacheAllocatedQuotaPackagesTrigger]  
ON dbo.Packages  
AFTER INSERT, UPDATE, DELETE   
AS  
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas WITH (SNAPSHOT)
GO  

ALTER TRIGGER [dbo].[CacheAllocatedQuotaPackageQuotasTrigger]  
ON dbo.PackageQuotas  
AFTER INSERT, UPDATE, DELETE   
AS  
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas WITH (SNAPSHOT)
GO  

ALTER TRIGGER [dbo].[CacheAllocatedQuotaPackageAddonsTrigger]  
ON dbo.PackageAddons  
AFTER INSERT, UPDATE, DELETE   
AS  
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas WITH (SNAPSHOT)
GO  

ALTER TRIGGER [dbo].[CacheAllocatedQuotaHostingPlanQuotasTrigger]  
ON dbo.HostingPlanQuotas  
AFTER INSERT, UPDATE, DELETE   
AS  
	IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas  WITH (SNAPSHOT)
GO");
			}
			else
			{
				// The procedure does nothing for a NULL package or for one that already has cache
				// rows, so it fills a package only once until a trigger clears it. It inserts one
				// row per Quotas row, each valued by GetPackageAllocatedQuota, and on an error the
				// CATCH deletes that package's rows. Each trigger runs its DELETE only when
				// sys.tables lists CacheAllocatedQuotas, so writes to the watched tables still
				// succeed in a database without that table.
				Execute.Sql(@"
ALTER PROCEDURE [dbo].[MakeCacheAllocatedQuotas] (
	@PackageID int
)
AS

BEGIN TRY

IF @PackageId IS NOT NULL AND NOT EXISTS (SELECT * FROM CacheAllocatedQuotas WHERE PackageId = @PackageId)
BEGIN	
	INSERT INTO CacheAllocatedQuotas ([PackageId],[QuotaId],[QuotaValue])
	SELECT @PackageID, Q.QuotaID, dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID) 
	FROM Quotas as Q
END
END TRY 
BEGIN CATCH
	delete CacheAllocatedQuotas WHERE [PackageId] = @PackageID;
END CATCH

RETURN
GO

ALTER FUNCTION [dbo].[GetPackageAllocatedQuota]
(
	@PackageID int,
	@QuotaID int
)
RETURNS int
AS
BEGIN

DECLARE @Result int

SET @Result = (SELECT QuotaValue FROM CacheAllocatedQuotas WHERE PackageId = @PackageId AND QuotaId = @QuotaID)

if (@Result is not null)
	Return @Result
	
DECLARE @QuotaTypeID int
SELECT @QuotaTypeID = QuotaTypeID FROM Quotas
WHERE QuotaID = @QuotaID

IF @QuotaTypeID = 1
	SET @Result = 1 -- enabled
ELSE
	SET @Result = -1 -- unlimited

DECLARE @PID int, @ParentPackageID int
SET @PID = @PackageID

DECLARE @OverrideQuotas bit

WHILE 1 = 1
BEGIN

	DECLARE @QuotaValue int

	-- get package info
	SELECT
		@ParentPackageID = ParentPackageID,
		@OverrideQuotas = OverrideQuotas
	FROM Packages WHERE PackageID = @PID

	SET @QuotaValue = NULL
	
	IF @ParentPackageID IS NULL 
	BEGIN
		SET @PID = 1;
	END

	-- check the current package
	IF @OverrideQuotas = 1
		SELECT @QuotaValue = QuotaValue FROM PackageQuotas WHERE QuotaID = @QuotaID AND PackageID = @PID
	ELSE
	BEGIN
		SELECT @QuotaValue = HPQ.QuotaValue FROM Packages AS P
		INNER JOIN HostingPlanQuotas AS HPQ ON P.PlanID = HPQ.PlanID
		WHERE HPQ.QuotaID = @QuotaID AND P.PackageID = @PID

		IF @QuotaValue IS NULL
		SET @QuotaValue = 0

		-- check package addons
		DECLARE @QuotaAddonValue int
		DECLARE @HasUnlimitedAddon int
		DECLARE @QuotaAddonMaxValue int
		SELECT
			@QuotaAddonValue = SUM(HPQ.QuotaValue * PA.Quantity),
			@HasUnlimitedAddon = MIN(HPQ.QuotaValue),
			@QuotaAddonMaxValue = MAX(HPQ.QuotaValue)
		FROM PackageAddons AS PA
		INNER JOIN HostingPlanQuotas AS HPQ ON PA.PlanID = HPQ.PlanID
		WHERE PA.PackageID = @PID AND HPQ.QuotaID = @QuotaID AND PA.StatusID = 1 -- active

		-- process bool quota
		IF @QuotaAddonValue IS NOT NULL
		BEGIN
			IF @QuotaTypeID = 1
			BEGIN
				IF @QuotaAddonValue > 0 AND @QuotaValue = 0 -- enabled
				SET @QuotaValue = 1
			END
			ELSE
			BEGIN -- numeric quota
				IF @QuotaTypeID = 4
				BEGIN
					IF @QuotaAddonValue < 0 OR @QuotaValue < 0 OR @HasUnlimitedAddon < 0 -- unlimited
						SET @QuotaValue = -1
					ELSE
						IF @QuotaAddonMaxValue>@QuotaValue SET @QuotaValue = @QuotaAddonMaxValue
				END
				ELSE
				BEGIN
					IF @QuotaAddonValue < 0 OR @QuotaValue < 0 OR @HasUnlimitedAddon < 0 -- unlimited
						SET @QuotaValue = -1
					ELSE
						SET @QuotaValue = @QuotaValue + @QuotaAddonValue
				END
			END
		END
	END

	-- process bool quota
	IF @QuotaTypeID = 1
	BEGIN
		IF @QuotaValue = 0 OR @QuotaValue IS NULL -- disabled
		BEGIN
			SET @Result = 0
			RETURN @Result
		END
	END
	ELSE
	BEGIN -- numeric quota
		IF @QuotaValue = 0 OR @QuotaValue IS NULL -- zero quantity
		BEGIN
			SET @Result = 0
			RETURN @Result
		END

		IF (@QuotaValue <> -1 AND @Result = -1) OR (@QuotaValue < @Result AND @QuotaValue <> -1)
			SET @Result = @QuotaValue
	END

	IF @ParentPackageID IS NULL -- exit from the loop
	BEGIN
		RETURN @Result
	END 

	SET @PID = @ParentPackageID
END -- end while

RETURN @Result
END
GO


ALTER TRIGGER [dbo].[CacheAllocatedQuotaQuotaTrigger]  
ON dbo.Quotas  
AFTER INSERT, UPDATE, DELETE   
AS  
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas
GO  

ALTER TRIGGER [dbo].[CacheAllocatedQuotaPackagesTrigger]  
ON dbo.Packages  
AFTER INSERT, UPDATE, DELETE   
AS  
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas
GO  

ALTER TRIGGER [dbo].[CacheAllocatedQuotaPackageQuotasTrigger]  
ON dbo.PackageQuotas  
AFTER INSERT, UPDATE, DELETE   
AS  
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas
GO  

ALTER TRIGGER [dbo].[CacheAllocatedQuotaPackageAddonsTrigger]  
ON dbo.PackageAddons  
AFTER INSERT, UPDATE, DELETE   
AS  
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas
GO  

ALTER TRIGGER [dbo].[CacheAllocatedQuotaHostingPlanQuotasTrigger]  
ON dbo.HostingPlanQuotas  
AFTER INSERT, UPDATE, DELETE   
AS  
	IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')  
		DELETE FROM dbo.CacheAllocatedQuotas
GO");
			}
		}

		/// <summary>
		/// Down restores none of the earlier definitions and only throws, so a rollback that
		/// reaches version 4257 stops here with NotSupportedException.
		/// </summary>
		public override void Down()
		{
			throw new System.NotSupportedException();
		}
	}
}
