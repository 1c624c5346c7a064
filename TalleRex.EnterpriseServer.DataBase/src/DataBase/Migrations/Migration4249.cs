/*
 * Replaces, in one raw SQL script, a stored procedure, a scalar function and five triggers that
 * together keep a per-package table of allocated quota values. The procedure fills
 * CacheAllocatedQuotas for one package by calling the function once per quota. The function
 * answers from that table when it has a row, and otherwise computes the value by walking up the
 * package's parent chain. The triggers empty the whole table whenever Quotas, Packages,
 * PackageQuotas, PackageAddons or HostingPlanQuotas change, so values are recomputed on the next
 * fill.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The script is split into batches at each GO, because ALTER PROCEDURE, FUNCTION and TRIGGER
    /// must each start their own batch.
    /// </summary>
    [Migration(4249, "#11935: DomainExpiration scheduled task error")]
    public class Migration4249 : FluentMigrator.Migration
    {
		/// <summary>
		/// The procedure fills the cache only when the package id is not null and that package has
		/// no cached rows yet, adding one row per Quotas entry; if any call fails, the CATCH
		/// deletes that package's rows so no partial set stays behind.
		/// </summary>
		public override void Up()
        {
			// GetPackageAllocatedQuota returns the cached value if present; otherwise it starts at
			// 1 for quota type 1 and at -1 (unlimited) for other types, then climbs parent by
			// parent, reading override quotas, or plan quotas combined with active addons; a
			// package without a parent is read as package 1. Type 4 takes the larger of the plan
			// value and the biggest addon, other numeric types add them, and any negative gives
			// -1. A level at 0 returns 0 at once; otherwise the smallest limited value wins, so
			// levels 10, -1, 5 give 5.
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

        /// <summary>
        /// Rollback is not supported, so migrating down past this version fails.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
	}
}
