/*
 * Adjusts quota metadata and the service-level quota lookup: it widens QuotaName to 120 characters
 * and recreates GetPackageAllocatedServiceLevels and GetHostingPlanQuotas. GetHostingPlanQuotas
 * calls the new function for quotas in the 'Service Levels' group, and calls
 * GetPackageAllocatedQuota and GetPackageAllocatedResource for the other groups. Each object is
 * dropped if it exists and then created, so the script can run on a database that already has
 * them. GetHostingPlanQuotas raises an error when CheckActorParentPackageRights denies, takes the
 * ServerID from the package when it is passed as 0, and matches quota names to O365Offers by the
 * text after their first six characters.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(2022, "Service Levels Quotas - fix")]
	public class Migration2022 : Migration
	{
		/// <summary>
		/// At each level, a value of 0 or NULL returns 0 at once. For types other than 1, a limit
		/// replaces the result when the result is still -1 or when the limit is smaller, and -1
		/// never replaces it. Example: levels yielding 20 and then 15 move the result from -1 to 20
		/// and then to 15, while a level yielding -1 leaves it unchanged.
		/// </summary>
		public override void Up()
		{
			// The widening runs only when QuotaName is exactly 50 long, so a column already set to
			// another length is left alone. In the function, a value in CacheAllocatedQuotas is
			// returned first. Otherwise the result starts at 1 for quota type 1 and at -1 for
			// other types, and the loop returns it as soon as the current package has no parent,
			// so the top package's own values are never read. Each lower level takes PackageQuotas
			// when OverrideQuotas is 1. Otherwise it takes the plan value (0 if absent) combined
			// with the active addons: type 1 becomes 1 when addons add anything, type 4 takes the
			// larger of the plan value and the addon maximum, and other types add the two. Any
			// negative value gives -1.
			Execute.Sql(@"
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
		/// Rolling back past version 2022 throws, which leaves the wider column and the recreated
		/// function and procedure in place.
		/// </summary>
		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
