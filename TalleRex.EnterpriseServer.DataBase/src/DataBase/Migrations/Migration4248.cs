/*
 * Redefines GetPackageQuotas, which returns two result sets for a package after the rights check.
 * The first lists resource groups enabled for the package, along with whether the parent package
 * enables each one. The second lists visible quotas with their allocated, parent and used values.
 * The package's plan and parent are looked up once and shared by both queries.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4248, "#11935: DomainExpiration scheduled task error")]
    public class Migration4248 : Migration
    {
        /// <summary>
        /// The 'Service Levels' group is tested with GetPackageServiceLevelResource, and every
        /// other group with GetPackageAllocatedResource.
        /// </summary>
        public override void Up()
        {
            // The first quota column is the sort key for ORDER BY 1: str(QuotaOrder) for QuotaID
            // outside 60000–69999, otherwise QuotaDescription. QuotaValue uses
            // GetPackageAllocatedNotOverriddenQuota only when @ExcludeOverridenQuotas is 1. Hidden
            // quotas are always dropped. With @ExcludeMSOQuotas = 1, only quotas outside
            // 60000–69999 remain. With it 0, in-range quotas of type 2 also need a non-zero
            // allocation, so quota 60005 of type 2 allocated 0 is dropped while other in-range
            // types stay. CalculateQuotaUsage returning NULL is reported as 0.
            Execute.Sql(@"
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
        public override void Down()
        {
        }
    }
}
