/*
 * Recreates GetPackageDiskspace, which reports disk use per resource group, summed over the
 * packages whose cached parent is the given package, in both gigabytes and bytes.
 */
using System;
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2038, "Diskspace Report Groups Showing")]
    public class Migration2038 : Migration
    {
		public override void Up()
        {
			// Only groups with CalculateDiskSpace = 1 in each package's hosting plan are summed,
			// and the inner join leaves out groups with no such rows. Diskspace divides bytes by
			// 1024 three times and rounds to whole gigabytes: 1610612736 bytes gives 1.5, which
			// rounds to 2. DiskspaceBytes keeps the raw sum.
			Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPackageDiskspace')
DROP PROCEDURE GetPackageDiskspace
GO

/****** Object:  StoredProcedure [dbo].[GetPackageDiskspace]    Script Date: 1/16/2019 11:25:25 AM ******/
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
RAISERROR('You are not allowed to access this package', 16, 1)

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
	INNER JOIN HostingPlanResources AS HPR ON PD.GroupID = HPR.GroupID
		AND HPR.PlanID = P.PlanID AND HPR.CalculateDiskSpace = 1
	WHERE PT.ParentPackageID = @PackageID
	GROUP BY PD.GroupID
) AS GD ON RG.GroupID = GD.GroupID
ORDER BY RG.GroupOrder

RETURN");
        }

        public override void Down()
        {
        }
    }
}
