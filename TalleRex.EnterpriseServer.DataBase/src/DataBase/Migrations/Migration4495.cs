/*
 * Redefines GetPackageAllocatedQuota, which returns a package's effective limit for one quota. A
 * cached row in CacheAllocatedQuotas is returned as is. Otherwise the function walks from the
 * package up through ParentPackageID and computes a value at each level. It keeps the tightest
 * value and stops at the first level with no parent.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;
using System.Linq;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4495L, "Bug 13320: [Account > Hosting Add-ons] Reseller -> Hosting Add-ons: Can create/import products outside reseller catalog and pick unrestricted resources")]
    public class Migration4495 : Migration
    {

        /// <summary>
        /// Boolean quotas (type 1) start at 1 and are switched on by any addon sum above 0. Numeric
        /// quotas start at -1, which means unlimited.
        /// </summary>
        public override void Up()
        {
            // Per level, override packages read PackageQuotas only. Others take the plan value,
            // where a missing value means the starting result at the top and 0 below, plus active
            // addons. Any negative value makes the level unlimited, type 4 keeps the larger of
            // plan and biggest addon, and other numeric types add value times quantity. A level
            // value of 0 or missing returns 0 at once. A level with no parent reads package 1
            // instead. Example: plan 10 plus addon 5 with quantity 2 gives 20; an ancestor at 15
            // makes the result 15, and one at -1 leaves 20.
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
            ");
        }

        public override void Down()
        {
        }


    }
}
