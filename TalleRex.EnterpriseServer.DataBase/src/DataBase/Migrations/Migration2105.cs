/*
 * Replaces the per-package disk space function and the two procedures that report disk space, so
 * that each counts only resource groups whose plan resource has CalculateDiskSpace set to 1. Each
 * one joins PackagesDiskspace rows to a set of (PlanID, GroupID) pairs. That set holds the groups
 * of non-addon plans, united with the groups of addon plans credited to the base plan of the
 * package that holds the addon. Byte totals become megabytes by dividing by 1024 twice and
 * rounding to a whole number, so 5,767,168 bytes gives 5.5 and then 6.
 */
using FluentMigrator;

using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// Each object is dropped if present and then created afresh. ANSI_NULLS and QUOTED_IDENTIFIER
    /// are set first because SQL Server stores those settings with an object when it is created.
    /// </summary>
    [Migration(2105, "Double Diskspace calculation bugfix")]
    public class Migration2105 : Migration
    {
        public override void Up()
        {
            // GetPackagesDiskspacePaged opens the key and closes it on both exits. It lists the
            // packages of @UserID when @PackageID is -1, and otherwise the children of @PackageID;
            // packages without disk data stay through the outer join and show 0. Quotas of -1 add
            // 0, and UsagePercentage uses integer division, so 150 MB of 400 gives 37. Report
            // positions start at 0 and follow the ORDER BY, so StartRow 20 with MaximumRows 10
            // returns positions 20 to 29. Sort text is kept only if it uses letters, digits, _ . ,
            // and spaces, and no space remains after removing ' ASC', ' DESC' and ', '. For
            // example, 'Diskspace DESC, PackageID' passes.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'FN' AND name = 'CalculatePackageDiskspace')
	DROP FUNCTION CalculatePackageDiskspace
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE FUNCTION [dbo].[CalculatePackageDiskspace]
(
	@PackageID int
)
RETURNS int
AS
BEGIN
	DECLARE @Diskspace int

	SELECT
		@Diskspace = ROUND(CONVERT(float, SUM(ISNULL(PD.DiskSpace, 0))) / 1024 / 1024, 0)   -- in megabytes
	FROM PackagesTreeCache AS PT
	INNER JOIN Packages AS P ON PT.PackageID = P.PackageID
	INNER JOIN PackagesDiskspace AS PD ON P.PackageID = PD.PackageID
	INNER JOIN
	(
		
		SELECT HPR.PlanID, HPR.GroupID FROM HostingPlanResources HPR
		INNER JOIN HostingPlans HP ON HPR.PlanID=HP.PlanID
		WHERE Hp.IsAddon=0 AND HPR.CalculateDiskSpace = 1

		UNION
		
		SELECT P.PlanID, HPR.GroupID FROM HostingPlanResources HPR
		INNER JOIN HostingPlans HP ON HP.PlanID=HPR.PlanID
		INNER JOIN PackageAddons PA ON HPR.PlanId = PA.PlanID
		INNER JOIN Packages P ON PA.PackageID = P.PackageID
		WHERE HP.IsAddon=1 AND HPR.CalculateDiskSpace = 1
	) AS HPR ON PD.GroupID = HPR.GroupID
	AND HPR.PlanID = P.PlanID
	WHERE PT.ParentPackageID = @PackageID

	RETURN @Diskspace
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPackageDiskspace')
    DROP PROCEDURE GetPackageDiskspace
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetPackageDiskspace]
(
	@ActorID int,
	@PackageID int
)
AS

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
RAISERROR('You are not allowed to access this package', 16, 1)
RETURN
END

SELECT
	RG.GroupID,
	RG.GroupName,
	ROUND(CONVERT(float, ISNULL(GD.Diskspace, 0)) / 1024 / 1024, 0) AS Diskspace, -- in megabytes
	ISNULL(GD.Diskspace, 0) AS DiskspaceBytes
FROM ResourceGroups AS RG
INNER JOIN
(
	SELECT
		PD.GroupID,
		SUM(ISNULL(PD.DiskSpace, 0)) AS Diskspace 
	FROM PackagesTreeCache AS PT
	INNER JOIN PackagesDiskspace AS PD ON PT.PackageID = PD.PackageID
	INNER JOIN Packages AS P ON PT.PackageID = P.PackageID
	INNER JOIN
	(
		
		SELECT HPR.PlanID, HPR.GroupID FROM HostingPlanResources HPR
		INNER JOIN HostingPlans HP ON HPR.PlanID=HP.PlanID
		WHERE Hp.IsAddon=0 AND HPR.CalculateDiskSpace = 1

		UNION
		
		SELECT P.PlanID, HPR.GroupID FROM HostingPlanResources HPR
		INNER JOIN HostingPlans HP ON HP.PlanID=HPR.PlanID
		INNER JOIN PackageAddons PA ON HPR.PlanId = PA.PlanID
		INNER JOIN Packages P ON PA.PackageID = P.PackageID
		WHERE HP.IsAddon=1 AND HPR.CalculateDiskSpace = 1
	) AS HPR ON PD.GroupID = HPR.GroupID
	AND HPR.PlanID = P.PlanID
	WHERE PT.ParentPackageID = @PackageID
	GROUP BY PD.GroupID
) AS GD ON RG.GroupID = GD.GroupID
ORDER BY RG.GroupOrder

RETURN
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPackagesDiskspacePaged')
    DROP PROCEDURE GetPackagesDiskspacePaged
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetPackagesDiskspacePaged]
(
	@ActorID int,
	@UserID int,
	@PackageID int,
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS
EXEC OpenCYNEDEXKey

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
RAISERROR('You are not allowed to access this package', 16, 1)
EXEC CloseCYNEDEXKey
RETURN
END

DECLARE @sql nvarchar(4000)

SET @sql = '
DECLARE @EndRow int
SET @EndRow = @StartRow + @MaximumRows - 1

DECLARE @Report TABLE
(
	ItemPosition int IDENTITY(0,1),
	PackageID int,
	QuotaValue int,
	Diskspace int,
	UsagePercentage int,
	PackagesNumber int
)

INSERT INTO @Report (PackageID, QuotaValue, Diskspace, UsagePercentage, PackagesNumber)
		    SELECT
	P.PackageID,
	PD.QuotaValue,
	PD.Diskspace,
	UsagePercentage = 	CASE
							WHEN PD.QuotaValue <> 0 THEN PD.Diskspace * 100 / PD.QuotaValue
							ELSE 0
						END,
	(SELECT COUNT(NP.PackageID) FROM Packages AS NP WHERE NP.ParentPackageID = P.PackageID) AS PackagesNumber
FROM Packages AS P
LEFT OUTER JOIN
(
	SELECT 
		PackageID,
		SUM(CASE WHEN QuotaValue=-1 THEN 0 ELSE QuotaValue END) AS QuotaValue,
		SUM(DiskSpace)  as DiskSpace
	FROM 
	(
		SELECT
			P.PackageID,
			HPR.GroupID,
			QuotaValue = dbo.GetPackageGroupAllocatedQuota(P.PackageID, HPR.GroupID),
			ROUND(CONVERT(float, SUM(ISNULL(PD.DiskSpace, 0))) / 1024/1024, 0) AS Diskspace -- in megabytes
		FROM Packages AS P
		INNER JOIN PackagesTreeCache AS PT ON P.PackageID = PT.ParentPackageID
		INNER JOIN Packages AS PC ON PT.PackageID = PC.PackageID
		INNER JOIN PackagesDiskspace AS PD ON PT.PackageID = PD.PackageID
		INNER JOIN
		(
			--hosting plans (not-addons)
			SELECT HPR.PlanID, HPR.GroupID FROM HostingPlanResources HPR
			INNER JOIN HostingPlans HP ON HPR.PlanID=HP.PlanID
			WHERE Hp.IsAddon=0 AND HPR.CalculateDiskSpace = 1

			UNION

			--hosting plans (addons). We need to add addons to base hosting plan of package
			SELECT P.PlanID, HPR.GroupID FROM HostingPlanResources HPR
			INNER JOIN HostingPlans HP ON HP.PlanID=HPR.PlanID
			INNER JOIN PackageAddons PA ON HPR.PlanId = PA.PlanID
			INNER JOIN Packages P ON PA.PackageID = P.PackageID
			WHERE HP.IsAddon=1 AND HPR.CalculateDiskSpace = 1
		) AS HPR ON PD.GroupID = HPR.GroupID
			AND HPR.PlanID = PC.PlanID
		GROUP BY P.PackageID, HPR.GroupID
	) AS GroupsQuotas
	GROUP BY PackageID

) AS PD ON P.PackageID = PD.PackageID
WHERE (@PackageID = -1 AND P.UserID = @UserID) OR
	(@PackageID <> -1 AND P.ParentPackageID = @PackageID)
'

IF @SortColumn = '' OR @SortColumn IS NULL
SET @SortColumn = 'UsagePercentage DESC'
IF @SortColumn LIKE '%[^a-zA-Z0-9_., ]%'
OR REPLACE(REPLACE(REPLACE(@SortColumn + ',', ' ASC,', ','), ' DESC,', ','), ', ', ',') LIKE '% %'
SET @SortColumn = 'UsagePercentage DESC'

SET @sql = @sql + ' ORDER BY ' + @SortColumn + ' '

SET @sql = @sql + '
SELECT COUNT(PackageID) FROM @Report

SELECT
	R.PackageID,
	ISNULL(R.QuotaValue, 0) AS QuotaValue,
	ISNULL(R.Diskspace, 0) AS Diskspace,
	ISNULL(R.UsagePercentage, 0) AS UsagePercentage,

	-- package
	P.PackageName,
	ISNULL(R.PackagesNumber, 0) AS PackagesNumber,
	P.StatusID,

	-- user
	P.UserID,
	U.Username,
	U.FirstName,
	U.LastName,
	U.FullName,
	U.RoleID,
	U.Email,
	dbo.GetItemComments(U.UserID, ''USER'', @ActorID) AS UserComments
FROM @Report AS R
INNER JOIN Packages AS P ON R.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
WHERE R.ItemPosition BETWEEN @StartRow AND @EndRow
'

exec sp_executesql @sql, N'@ActorID int, @UserID int, @PackageID int, @StartRow int, @MaximumRows int',
@ActorID, @UserID, @PackageID, @StartRow, @MaximumRows

EXEC CloseCYNEDEXKey
RETURN
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
