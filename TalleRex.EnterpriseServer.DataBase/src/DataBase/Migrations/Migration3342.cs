/*
 * Adds a scalar SQL function that works out a package's quota only from hosting plans and active
 * add-ons, walking from the package up its parent chain. It also lets GetPackageQuotas report that
 * value on request. With @ExcludeOverridenQuotas = 0 the procedure refreshes the package's cache
 * and reports GetPackageAllocatedQuota. With 1 it skips that refresh for the package and reports
 * the new function's result instead. The parent's values and the usage figures are computed the
 * same way in both modes.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3342, "#10309: Ability to display not overriden quotas")]
public class Migration3342 : Migration
{
	public override void Up()
	{
		// The result starts at 1 for quota type 1 (on/off) and at -1 (unlimited) otherwise. At
		// each level, active add-ons are merged into the plan value: type 1 becomes 1 if any
		// add-on is positive, type 4 takes the largest value, other types add value times
		// quantity, and any negative value gives -1. A zero at any level returns 0 at once;
		// otherwise the smallest non-negative value wins. Example: a plan of 10 plus an add-on of
		// 2×3 gives 16, and a parent plan of 20 keeps 16. A package with no parent is read as
		// package 1, and the loop ends. CREATE FUNCTION must be alone in its batch, hence the GO
		// after it.
		Execute.Sql(@"
CREATE FUNCTION [dbo].[GetPackageAllocatedNotOverriddenQuota]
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

ALTER PROCEDURE [dbo].[GetPackageQuotas]
(
    @ActorID int,
    @PackageID int,
    @ExcludeMSOQuotas BIT = 0,
    @ExcludeOverridenQuotas BIT = 0
)
AS

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

DECLARE @PlanID int, @ParentPackageID int

SELECT @PlanID = PlanID, @ParentPackageID = ParentPackageID
FROM Packages
WHERE PackageID = @PackageID

SELECT
    RG.GroupID,
    RG.GroupName,
    ISNULL(HPR.CalculateDiskSpace, 0) AS CalculateDiskSpace,
    ISNULL(HPR.CalculateBandwidth, 0) AS CalculateBandwidth,
    IIF(RG.GroupName = 'Service Levels', dbo.GetPackageServiceLevelResource(@ParentPackageID, RG.GroupID, 0), dbo.GetPackageAllocatedResource(@ParentPackageID, RG.GroupID, 0)) AS ParentEnabled
FROM ResourceGroups AS RG
LEFT OUTER JOIN HostingPlanResources AS HPR ON RG.GroupID = HPR.GroupID AND HPR.PlanID = @PlanID
WHERE (dbo.GetPackageAllocatedResource(@PackageID, RG.GroupID, 0) = 1 AND RG.GroupName <> 'Service Levels')
OR (dbo.GetPackageServiceLevelResource(@PackageID, RG.GroupID, 0) = 1 AND RG.GroupName = 'Service Levels')
ORDER BY RG.GroupOrder

IF @ExcludeOverridenQuotas = 0
    EXEC MakeCacheAllocatedQuotas @PackageId = @PackageID

EXEC MakeCacheAllocatedQuotas @PackageId = @ParentPackageID

SELECT
    IIF(Q.QuotaID < 60000 or Q.QuotaID > 69999, str(Q.QuotaOrder), Q.QuotaDescription),
    Q.QuotaID,
    Q.GroupID,
    RG.GroupName,
    Q.QuotaName,
    Q.QuotaDescription,
    Q.QuotaTypeID,
    IIF(@ExcludeOverridenQuotas = 0,
			dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID),
			dbo.GetPackageAllocatedNotOverriddenQuota(@PackageID, Q.QuotaID)
		) AS QuotaValue,
    dbo.GetPackageAllocatedQuota(@ParentPackageID, Q.QuotaID) AS ParentQuotaValue,
    ISNULL(dbo.CalculateQuotaUsage(@PackageID, Q.QuotaID), 0) AS QuotaUsedValue
FROM Quotas AS Q
INNER JOIN ResourceGroups AS RG ON Q.GroupID = RG.GroupID
WHERE (Q.HideQuota IS NULL OR Q.HideQuota = 0)
        AND (@ExcludeMSOQuotas = 0 AND (Q.QuotaID between 60000 and 69999 and Q.QuotaTypeID = 2 AND (dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID) <> 0)
          OR Q.QuotaID between 60000 and 69999 and Q.QuotaTypeID <> 2
          OR NOT Q.QuotaID between 60000 and 69999
          ) OR NOT Q.QuotaID between 60000 AND 69999
          )
ORDER BY 1

RETURN
                    ");
	}

	/// <summary>
	/// The function and the altered procedure are not rolled back; a down run stops with the
	/// exception below.
	/// </summary>
	public override void Down()
	{
		throw new System.NotSupportedException();
	}
}
