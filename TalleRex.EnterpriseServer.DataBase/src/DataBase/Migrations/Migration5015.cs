/*
 * Redefines the GetPackageQuotas stored procedure. It checks the actor's rights to the package,
 * then returns two result sets: first the resource groups enabled for the package, each with the
 * parent's enabled flag, and then the visible quotas with the package value, the parent value and
 * the usage. Allocated values come from the matching CacheAllocatedQuotas row when one exists and
 * from dbo.GetPackageAllocatedQuota otherwise.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(5015, "#18010 GetPackageQuotas: read CacheAllocatedQuotas directly instead of per-row function calls")]
    public class Migration5015 : Migration
    {
        /// <summary>
        /// The GO lines inside the script separate batches, which is needed because CREATE OR ALTER
        /// PROCEDURE must be the first statement of its batch.
        /// </summary>
        public override void Up()
        {
            // When the rights check fails, the error is raised and no result set is returned. For
            // a package without a parent, the CAP join never matches, so the parent value always
            // goes through the function with a NULL id. The first quota column is the sort key:
            // str pads QuotaOrder with leading spaces to ten characters, so 5 sorts before 12 as
            // text. With @ExcludeMSOQuotas = 1, only quotas outside 60000 to 69999 remain. With 0,
            // type-2 quotas in that range are dropped when their package value is 0 or NULL.
            Execute.Sql(@"SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE OR ALTER PROCEDURE [dbo].[GetPackageQuotas]
(
    @ActorID int,
    @PackageID int,
    @ExcludeMSOQuotas BIT = 0,
    @ExcludeOverridenQuotas BIT = 0
)
AS

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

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

-- #18010: CAQ / CAP hold the cached allocation of the package / parent package; the function is called only when
-- there is no cached value, which is exactly what dbo.GetPackageAllocatedQuota does internally.
SELECT
    IIF(Q.QuotaID < 60000 or Q.QuotaID > 69999, str(Q.QuotaOrder), Q.QuotaDescription),
    Q.QuotaID,
    Q.GroupID,
    RG.GroupName,
    Q.QuotaName,
    Q.QuotaDescription,
    Q.QuotaTypeID,
    IIF(@ExcludeOverridenQuotas = 0,
			CASE WHEN CAQ.QuotaValue IS NOT NULL THEN CAQ.QuotaValue ELSE dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID) END,
			dbo.GetPackageAllocatedNotOverriddenQuota(@PackageID, Q.QuotaID)
		) AS QuotaValue,
    CASE WHEN CAP.QuotaValue IS NOT NULL THEN CAP.QuotaValue ELSE dbo.GetPackageAllocatedQuota(@ParentPackageID, Q.QuotaID) END AS ParentQuotaValue,
    ISNULL(dbo.CalculateQuotaUsage(@PackageID, Q.QuotaID), 0) AS QuotaUsedValue
FROM Quotas AS Q
INNER JOIN ResourceGroups AS RG ON Q.GroupID = RG.GroupID
LEFT JOIN CacheAllocatedQuotas AS CAQ ON CAQ.PackageId = @PackageID AND CAQ.QuotaId = Q.QuotaID
LEFT JOIN CacheAllocatedQuotas AS CAP ON CAP.PackageId = @ParentPackageID AND CAP.QuotaId = Q.QuotaID
WHERE (Q.HideQuota IS NULL OR Q.HideQuota = 0)
        AND (@ExcludeMSOQuotas = 0 AND (Q.QuotaID between 60000 and 69999 and Q.QuotaTypeID = 2
              AND ((CASE WHEN CAQ.QuotaValue IS NOT NULL THEN CAQ.QuotaValue ELSE dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID) END) <> 0)
          OR Q.QuotaID between 60000 and 69999 and Q.QuotaTypeID <> 2
          OR NOT Q.QuotaID between 60000 and 69999
          ) OR NOT Q.QuotaID between 60000 AND 69999
          )
ORDER BY 1

RETURN
GO
");
        }
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
