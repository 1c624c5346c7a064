/*
 * Widens Quotas.QuotaName and recreates two database objects: a function that works out the
 * service-level quota a package may hand out, and the procedure that lists a hosting plan's
 * resource groups and quotas. Each object is dropped if present and then created again. The column
 * change runs only while the column is still 50 characters long, so the script works on databases
 * in either state. GetHostingPlanQuotas calls the new function for quotas in the 'Service Levels'
 * group and GetPackageAllocatedQuota for all other groups.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2022, "Service Levels Quotas - fix")]
    public class Migration2022 : Migration
    {
        /// <summary>
        /// GetPackageAllocatedServiceLevels returns the CacheAllocatedQuotas value when one exists.
        /// Otherwise it starts at 1 for type 1 and at -1, meaning no limit, for other types. It
        /// then climbs ParentPackageID and returns once a package has no parent, so that top
        /// package's own values are never read. Each level reads PackageQuotas when quotas are
        /// overridden, or else the plan value plus active addons. Type 1 turns 0 into 1 on a
        /// positive addon sum, type 4 keeps the larger value, other types add, and any negative
        /// gives -1. A level of 0 or NULL returns 0; otherwise the smallest limit wins, so 10 then
        /// 5 gives 5.
        /// </summary>
        public override void Up()
        {
            // GetHostingPlanQuotas raises an error when the actor lacks rights on the package, and
            // it uses the package's server when @ServerID is 0. It returns two result sets:
            // visible resource groups in GroupOrder, then non-hidden quotas sorted by their first,
            // unnamed column. For names starting with 'Mos.O.' that column is the description,
            // prefixed with '_' unless the offer is an add-on, and add-on descriptions also drop
            // ', seats'. For other names it is str(QuotaOrder), a right-aligned fixed-width string
            // that sorts like the number. The offer join reads QuotaName from position 7, just
            // after 'Mos.O.', and compares it case-insensitively.
            this.Execute.Sql(@"
IF EXISTS (SELECT * FROM information_schema.columns  
 WHERE TABLE_NAME = 'Quotas' AND COLUMN_NAME='QuotaName' AND CHARACTER_MAXIMUM_LENGTH=50)
	ALTER TABLE Quotas ALTER COLUMN QuotaName nvarchar(120)
GO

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

SET @Result = (SELECT QuotaValue FROM CacheAllocatedQuotas  WHERE PackageId = @PackageId AND QuotaId = @QuotaID)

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
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetHostingPlanQuotas')
DROP PROCEDURE GetHostingPlanQuotas
GO

CREATE PROCEDURE [dbo].[GetHostingPlanQuotas]
(
	@ActorID int,
	@PlanID int,
	@PackageID int,
	@ServerID int
)
AS

IF dbo.CheckActorParentPackageRights(@ActorID, @PackageID) = 0
BEGIN
RAISERROR('You are not allowed to access this package', 16, 1)
RETURN
END

DECLARE @IsAddon bit

IF @ServerID = 0
SELECT @ServerID = ServerID FROM Packages
WHERE PackageID = @PackageID

SELECT
	RG.GroupID,
	RG.GroupName,
	CASE
		WHEN HPR.CalculateDiskSpace IS NULL THEN CAST(0 as bit)
		ELSE CAST(1 as bit)
	END AS Enabled,
	CASE
		WHEN RG.GroupName = 'Service Levels' THEN dbo.GetPackageServiceLevelResource(@PackageID, RG.GroupID, @ServerID)
		ELSE dbo.GetPackageAllocatedResource(@PackageID, RG.GroupID, @ServerID)
	END AS ParentEnabled,
	ISNULL(HPR.CalculateDiskSpace, 1) AS CalculateDiskSpace,
	ISNULL(HPR.CalculateBandwidth, 1) AS CalculateBandwidth
FROM ResourceGroups AS RG 
LEFT OUTER JOIN HostingPlanResources AS HPR ON RG.GroupID = HPR.GroupID AND HPR.PlanID = @PlanID
WHERE (RG.ShowGroup = 1)
ORDER BY RG.GroupOrder


SELECT
	CASE WHEN Q.QuotaName like 'Mos.O.%'
		THEN CASE WHEN O.IsAddon = 1 THEN Q.QuotaDescription ELSE '_' + Q.QuotaDescription END
		ELSE str(Q.QuotaOrder) 
	END,
	Q.QuotaID,
	Q.GroupID,
	Q.QuotaName,
	CASE WHEN isnull(O.IsAddon, 0)=1 THEN replace(Q.QuotaDescription, ', seats', '') ELSE Q.QuotaDescription END AS QuotaDescription,
	Q.QuotaTypeID,
	O.OfferId,
	O.DisplayName,
	isnull(O.IsAddon, 0) AS IsO365Addon,
	isnull(O.UnitType, '') AS O365UnitType,
	ISNULL(HPQ.QuotaValue, 0) AS QuotaValue,
	CASE
		WHEN RG.GroupName = 'Service Levels' THEN dbo.GetPackageAllocatedServiceLevels(@PackageID, Q.QuotaID)
		ELSE dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID)
	END	AS ParentQuotaValue,
	Q.Editor
FROM Quotas AS Q
JOIN ResourceGroups AS RG ON Q.GroupID = RG.GroupID
LEFT OUTER JOIN HostingPlanQuotas AS HPQ ON Q.QuotaID = HPQ.QuotaID AND HPQ.PlanID = @PlanID
LEFT OUTER JOIN O365Offers AS O on (rtrim(substring(Q.QuotaName, 7, 50)) collate Latin1_General_CI_AS = O.OfferId)
WHERE Q.HideQuota IS NULL OR Q.HideQuota = 0
ORDER BY 1
RETURN
GO
");
        }

        /// <summary>
        /// Down is empty, so rolling back keeps the wider column and the recreated objects.
        /// </summary>
        public override void Down()
        {
        }
    }
}
