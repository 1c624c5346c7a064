/*
 * Each procedure is dropped if it exists and then recreated from one SQL script, so Up can run
 * whether or not the procedure is already there. GetPackageDiskspace totals bytes per resource
 * group across a package's subtree. GetPackagesDiskspacePaged builds a dynamic query that sums
 * usage and allocated quota per package. It then sorts the rows and returns the total row count
 * followed by one page. Down does nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Rebuilds GetPackageDiskspace and GetPackagesDiskspacePaged so that resource groups coming
    /// from add-on plans attached to a package are counted together with the groups of its base
    /// hosting plan.
    /// </summary>
    [Migration(2077, "#961. Disk Space Report - Space Add-ons Resources")]
	public class Migration2077 : Migration
	{
        /// <summary>
        /// The script uses GO separators because CREATE PROCEDURE must start its own batch. In both
        /// procedures, add-on plan resources are listed under the PlanID of the package that owns
        /// the add-on. As a result, the join on PlanID gives them to that package's base plan.
        /// UNION drops duplicate rows, so a group found in both the base plan and an add-on is
        /// matched once and its disk space is not counted twice. Gigabytes are bytes divided by
        /// 1024 three times and rounded: 1610612736 bytes gives 1.5, which rounds to 2.
        /// </summary>
        public override void Up()
        {
            // In the paged procedure, a quota of -1 adds 0 to the package total. Group 2 is left
            // out of the sums. When the quota is 0, UsagePercentage is 0; otherwise it uses
            // integer division, so 3 GB used of 10 gives 30. With @PackageID -1 the rows are
            // @UserID's packages; otherwise they are the children of @PackageID. An empty or null
            // sort column falls back to UsagePercentage DESC. So does any character other than
            // letters, digits, underscore, dot or space, two or more spaces, or one space not
            // followed by a trailing ASC or DESC. ItemPosition starts at 0, so StartRow 20 with
            // MaximumRows 10 returns positions 20 to 29.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPackageDiskspace')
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
	ROUND(CONVERT(float, ISNULL(GD.Diskspace, 0)) / 1024 / 1024 /1024, 0) AS Diskspace,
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
		--hosting plans (not-addons)
		SELECT HPR.PlanID, HPR.GroupID, HPR.CalculateDiskSpace, HPR.CalculateBandwidth FROM HostingPlanResources HPR
		INNER JOIN HostingPlans HP ON HPR.PlanID=HP.PlanID
		WHERE Hp.IsAddon=0

		UNION
		--hosting plans (addons). We need to add addons to base hosting plan of package
		SELECT P.PlanID, HPR.GroupID, HPR.CalculateDiskSpace, HPR.CalculateBandwidth FROM HostingPlanResources HPR
		INNER JOIN HostingPlans HP ON HP.PlanID=HPR.PlanID
		INNER JOIN PackageAddons PA ON HPR.PlanId = PA.PlanID
		INNER JOIN Packages P ON PA.PackageID = P.PackageID
		WHERE HP.IsAddon=1
	) AS HPR ON PD.GroupID = HPR.GroupID
	AND HPR.PlanID = P.PlanID AND HPR.CalculateDiskSpace = 1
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
			ROUND(CONVERT(float, SUM(ISNULL(PD.DiskSpace, 0))) / 1024/1024/1024, 0) AS Diskspace -- in gigabytes
		FROM Packages AS P
		INNER JOIN PackagesTreeCache AS PT ON P.PackageID = PT.ParentPackageID
		INNER JOIN Packages AS PC ON PT.PackageID = PC.PackageID
		INNER JOIN PackagesDiskspace AS PD ON PT.PackageID = PD.PackageID
		INNER JOIN
		(
			--hosting plans (not-addons)
			SELECT HPR.PlanID, HPR.GroupID, HPR.CalculateDiskSpace, HPR.CalculateBandwidth FROM HostingPlanResources HPR
			INNER JOIN HostingPlans HP ON HPR.PlanID=HP.PlanID
			WHERE Hp.IsAddon=0

			UNION
			--hosting plans (addons). We need to add addons to base hosting plan of package
			SELECT P.PlanID, HPR.GroupID, HPR.CalculateDiskSpace, HPR.CalculateBandwidth FROM HostingPlanResources HPR
			INNER JOIN HostingPlans HP ON HP.PlanID=HPR.PlanID
			INNER JOIN PackageAddons PA ON HPR.PlanId = PA.PlanID
			INNER JOIN Packages P ON PA.PackageID = P.PackageID
			WHERE HP.IsAddon=1
		) AS HPR ON PD.GroupID = HPR.GroupID
			AND HPR.PlanID = PC.PlanID
		WHERE HPR.CalculateDiskSpace = 1  AND HPR.GroupID<>2 -- exclude websites because it''s already calculated with files
		GROUP BY P.PackageID, HPR.GroupID
	) AS GroupsQuotas
	GROUP BY PackageID

) AS PD ON P.PackageID = PD.PackageID
WHERE (@PackageID = -1 AND P.UserID = @UserID) OR
	(@PackageID <> -1 AND P.ParentPackageID = @PackageID)
'

IF @SortColumn = '' OR @SortColumn IS NULL
SET @SortColumn = 'UsagePercentage DESC'

IF @SortColumn LIKE '%[^A-Za-z0-9_. ]%' OR @SortColumn LIKE '% % %'
	OR (@SortColumn LIKE '% %' AND @SortColumn NOT LIKE '[^ ]% ASC' AND @SortColumn NOT LIKE '[^ ]% DESC')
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
RETURN");
        }

        /// <summary>
        /// Down is empty, so rolling back this migration leaves the new procedure bodies in place.
        /// </summary>
        public override void Down()
        {
        }

	}
	
}
