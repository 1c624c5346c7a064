/*
 * Recreates the scalar function GetPackageAllocatedServiceLevels, dropping any existing one first.
 * The function returns the allocated value of one quota for a package.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4267, "#12138: Changes do not apply to the mail template Fix")]
    public class Migration4267 : Migration
    {
        /// <summary>
        /// The function first returns the CacheAllocatedQuotas value for the package and quota if
        /// one exists, and skips the parent walk. Otherwise the result starts at 1 for quota type 1
        /// and at -1 for other types. The loop returns as soon as it reaches a package with a null
        /// parent, so the top package's own values are never read.
        /// </summary>
        public override void Up()
        {
            // At each level the value comes from PackageQuotas when OverrideQuotas is 1. Otherwise
            // it is the plan value combined with active addons (StatusID 1), each addon counted as
            // value times quantity. For type 1, any positive addon turns a 0 into 1. For type 4,
            // the larger of the plan value and the biggest addon value is kept. For other types
            // the plan and addon values are added. For types other than 1, any negative value
            // gives -1. A level value of 0 or null returns 0 at once. For non-type-1 quotas the
            // smallest value that is not -1 wins, so levels 10 and 5 give 5.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'FN' AND name = 'GetPackageAllocatedServiceLevels')
DROP FUNCTION GetPackageAllocatedServiceLevels
GO

CREATE FUNCTION [dbo].[GetPackageAllocatedServiceLevels]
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
	SET @Result = 1 
ELSE
	SET @Result = -1 

DECLARE @PID int, @ParentPackageID int
SET @PID = @PackageID

DECLARE @OverrideQuotas bit

WHILE 1 = 1
BEGIN

	DECLARE @QuotaValue int
	
	SELECT
		@ParentPackageID = ParentPackageID,
		@OverrideQuotas = OverrideQuotas
	FROM Packages WHERE PackageID = @PID

	SET @QuotaValue = NULL
	
	IF @ParentPackageID IS NULL 
	BEGIN
		RETURN @Result
	END

	
	IF @OverrideQuotas = 1
		SELECT @QuotaValue = QuotaValue FROM PackageQuotas WHERE QuotaID = @QuotaID AND PackageID = @PID
	ELSE
	BEGIN
		SELECT @QuotaValue = HPQ.QuotaValue FROM Packages AS P
		INNER JOIN HostingPlanQuotas AS HPQ ON P.PlanID = HPQ.PlanID
		WHERE HPQ.QuotaID = @QuotaID AND P.PackageID = @PID

		IF @QuotaValue IS NULL
		SET @QuotaValue = 0

		
		DECLARE @QuotaAddonValue int
		DECLARE @HasUnlimitedAddon int
		DECLARE @QuotaAddonMaxValue int
		SELECT
			@QuotaAddonValue = SUM(HPQ.QuotaValue * PA.Quantity),
			@HasUnlimitedAddon = MIN(HPQ.QuotaValue),
			@QuotaAddonMaxValue = MAX(HPQ.QuotaValue)
		FROM PackageAddons AS PA
		INNER JOIN HostingPlanQuotas AS HPQ ON PA.PlanID = HPQ.PlanID
		WHERE PA.PackageID = @PID AND HPQ.QuotaID = @QuotaID AND PA.StatusID = 1 

		
		IF @QuotaAddonValue IS NOT NULL
		BEGIN
			IF @QuotaTypeID = 1
			BEGIN
				IF @QuotaAddonValue > 0 AND @QuotaValue = 0 
				SET @QuotaValue = 1
			END
			ELSE
			BEGIN 
				IF @QuotaTypeID = 4
				BEGIN
					IF @QuotaAddonValue < 0 OR @QuotaValue < 0 OR @HasUnlimitedAddon < 0 
						SET @QuotaValue = -1
					ELSE
						IF @QuotaAddonMaxValue>@QuotaValue SET @QuotaValue = @QuotaAddonMaxValue
				END
				ELSE
				BEGIN
					IF @QuotaAddonValue < 0 OR @QuotaValue < 0 OR @HasUnlimitedAddon < 0 
						SET @QuotaValue = -1
					ELSE
						SET @QuotaValue = @QuotaValue + @QuotaAddonValue
				END
			END
		END
	END

	
	IF @QuotaTypeID = 1
	BEGIN
		IF @QuotaValue = 0 OR @QuotaValue IS NULL 
		BEGIN
			SET @Result = 0
			RETURN @Result
		END
	END
	ELSE
	BEGIN 
		IF @QuotaValue = 0 OR @QuotaValue IS NULL 
		BEGIN
			SET @Result = 0
			RETURN @Result
		END

		IF (@QuotaValue <> -1 AND @Result = -1) OR (@QuotaValue < @Result AND @QuotaValue <> -1)
			SET @Result = @QuotaValue
	END

	IF @ParentPackageID IS NULL 
	BEGIN
		RETURN @Result
	END 

	SET @PID = @ParentPackageID
END 

RETURN @Result
END
GO");
        }

        public override void Down()
        {
        }
    }
}
