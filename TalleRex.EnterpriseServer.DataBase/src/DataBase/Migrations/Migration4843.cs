/*
 * Redefines GetPackageAllocatedNotOverriddenQuota, which walks from a package up through its
 * parents and returns the tightest quota it finds. It returns 0 if any level disables or zeroes
 * the quota. For a numeric quota it returns -1 when every level is unlimited and otherwise the
 * smallest value; a bool quota returns 1 unless some level is 0.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4843, "#15094 Fix GetPackageAllocatedNotOverriddenQuota: type 4 add-on branch uses MAX instead of SUM")]
    public class Migration4843 : Migration
    {
        public override void Up()
        {
            // At each level the plan's quota is added to the SUM of active add-on values times
            // quantity. MIN of the add-on values catches a single unlimited (-1) add-on that the
            // sum would hide: add-ons 5×3 and -1×1 sum to 14, but MIN makes the level unlimited.
            // Example: plan 10 plus two add-ons of value 5 and quantity 2 gives 30, and a parent
            // at 25 makes the result 25. When a package has no parent, that pass reads package 1
            // instead, and the loop then returns.
            Execute.Sql(@"
ALTER FUNCTION [dbo].[GetPackageAllocatedNotOverriddenQuota]
(
	@PackageID int,
	@QuotaID int
)
RETURNS int
AS
BEGIN

DECLARE @Result int
DECLARE @QuotaTypeID int
SELECT @QuotaTypeID = QuotaTypeID FROM Quotas
WHERE QuotaID = @QuotaID

IF @QuotaTypeID = 1
	SET @Result = 1 -- enabled
ELSE
	SET @Result = -1 -- unlimited

DECLARE @PID int, @ParentPackageID int
SET @PID = @PackageID

WHILE 1 = 1
BEGIN

	DECLARE @QuotaValue int

	-- get package info
	SELECT
		@ParentPackageID = ParentPackageID
	FROM Packages WHERE PackageID = @PID

	SET @QuotaValue = NULL

	IF @ParentPackageID IS NULL
	BEGIN
		SET @PID = 1;
	END

	-- check the current package
	SELECT @QuotaValue = HPQ.QuotaValue FROM Packages AS P
	INNER JOIN HostingPlanQuotas AS HPQ ON P.PlanID = HPQ.PlanID
	WHERE HPQ.QuotaID = @QuotaID AND P.PackageID = @PID

	IF @QuotaValue IS NULL
	SET @QuotaValue = 0

	-- check package addons
	DECLARE @QuotaAddonValue int
	DECLARE @HasUnlimitedAddon int
	SELECT
		@QuotaAddonValue = SUM(HPQ.QuotaValue * PA.Quantity),
		@HasUnlimitedAddon = MIN(HPQ.QuotaValue)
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
			IF @QuotaAddonValue < 0 OR @QuotaValue < 0 OR @HasUnlimitedAddon < 0 -- unlimited
				SET @QuotaValue = -1
			ELSE
				SET @QuotaValue = @QuotaValue + @QuotaAddonValue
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
