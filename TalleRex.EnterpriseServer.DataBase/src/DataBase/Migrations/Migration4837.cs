/*
 * Replaces the scalar function GetPackageAllocatedQuota and then empties CacheAllocatedQuotas, so
 * that lookups recompute from the new definition.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// Redefine GetPackageAllocatedQuota.
///
/// In the numeric add-on branch, any active PackageAddon whose
/// HostingPlanQuotas.QuotaValue is -1 marks the quota as unlimited;
/// otherwise the add-on seats (QuotaValue * Quantity) are added to the
/// package's own quota value.
///
/// The cached quota results are cleared afterwards.
/// </summary>
[Migration(4837, "#15094 Fix GetPackageAllocatedQuota: type 4 add-on branch uses MAX instead of SUM")]
public class Migration4837 : Migration
{
    public override void Up()
    {
        // A cached value is returned as is. Otherwise the result starts at 1 for boolean quotas
        // (type 1) and at -1 (unlimited) for numeric ones, and the loop walks from the package up
        // through its parents. At the top of the chain the lookups use package 1. A level with
        // OverrideQuotas reads PackageQuotas; any other level takes its plan value plus active
        // add-ons. A missing plan value counts as 0 below the root and inherits the running result
        // at the root. Any level yielding 0 or NULL returns 0 at once. Otherwise numeric results
        // keep the smallest value that is not -1. For example, plan 10 plus an add-on of 5 seats ×
        // quantity 2 gives 20, and a parent level of 15 lowers the result to 15. MIN catches an
        // unlimited add-on even when SUM stays positive: -1×1 plus 5×2 sums to 9, but MIN is -1,
        // so the quota becomes unlimited.
        Execute.Sql(@"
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
		SELECT @QuotaValue = HPQ.QuotaValue
		FROM Packages AS P
		INNER JOIN HostingPlanQuotas AS HPQ ON P.PlanID = HPQ.PlanID
		WHERE HPQ.QuotaID = @QuotaID AND P.PackageID = @PID

		IF @QuotaValue IS NULL
			SET @QuotaValue = CASE WHEN @ParentPackageID IS NULL THEN @Result ELSE 0 END

		-- check package addons
		DECLARE @QuotaAddonValue int
		DECLARE @HasUnlimitedAddon int
		SELECT
			@QuotaAddonValue = SUM(HPQ.QuotaValue * PA.Quantity),
			@HasUnlimitedAddon = MIN(HPQ.QuotaValue)
		FROM PackageAddons AS PA
		INNER JOIN HostingPlanQuotas AS HPQ ON PA.PlanID = HPQ.PlanID
		WHERE PA.PackageID = @PID AND HPQ.QuotaID = @QuotaID AND PA.StatusID = 1 -- active

		IF @QuotaAddonValue IS NOT NULL
		BEGIN
			IF @QuotaTypeID = 1
			BEGIN
				IF @QuotaAddonValue > 0 AND @QuotaValue = 0 -- enabled
				SET @QuotaValue = 1
			END
			ELSE
			BEGIN -- numeric quota
				IF @QuotaAddonValue < 0 OR @QuotaValue < 0 OR @HasUnlimitedAddon < 0 -- unlimited
					SET @QuotaValue = -1
				ELSE
					SET @QuotaValue = @QuotaValue + @QuotaAddonValue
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
        ");

        // Invalidate cached quota results so new add-ons take effect immediately.
        Execute.Sql("DELETE FROM CacheAllocatedQuotas");
    }

    public override void Down()
    {
    }
}
