/*
 * Replaces the body of GetPackageQuotas. After a rights check, the procedure returns two result
 * sets for a package: first its enabled resource groups, each with the parent package's state,
 * then its visible quotas with allocated, parent and used values. ALTER needs the procedure to
 * exist already.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2053, "Fix Personal Folder problem")]
    public class Migration2053 : Migration
    {
        public override void Up()
        {

            // The caller's rights are checked first. On failure, RAISERROR with severity 16 ends
            // the call before any result set is returned. The 'Service Levels' group is tested
            // with GetPackageServiceLevelResource, and every other group with
            // GetPackageAllocatedResource. The quota set sorts by its first column. Outside
            // 60000–69999 that column is str(QuotaOrder), right-aligned in 10 characters, so '
            // 5' sorts before '        12' as text. Inside the range it is the description. Type 2
            // quotas in that range appear only when the package's allocated value is non-zero.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetPackageQuotas]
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

DECLARE @PlanID int, @ParentPackageID int
SELECT @PlanID = PlanID, @ParentPackageID = ParentPackageID FROM Packages
WHERE PackageID = @PackageID


SELECT
	RG.GroupID,
	RG.GroupName,
	ISNULL(HPR.CalculateDiskSpace, 0) AS CalculateDiskSpace,
	ISNULL(HPR.CalculateBandwidth, 0) AS CalculateBandwidth,
	
	CASE
		WHEN RG.GroupName = 'Service Levels' THEN dbo.GetPackageServiceLevelResource(@ParentPackageID, RG.GroupID, 0)
		ELSE dbo.GetPackageAllocatedResource(@ParentPackageID, RG.GroupID, 0)
	END AS ParentEnabled
FROM ResourceGroups AS RG
LEFT OUTER JOIN HostingPlanResources AS HPR ON RG.GroupID = HPR.GroupID AND HPR.PlanID = @PlanID

WHERE (dbo.GetPackageAllocatedResource(@PackageID, RG.GroupID, 0) = 1 AND RG.GroupName <> 'Service Levels') OR
	  (dbo.GetPackageServiceLevelResource(@PackageID, RG.GroupID, 0) = 1 AND RG.GroupName = 'Service Levels')
ORDER BY RG.GroupOrder

EXEC MakeCacheAllocatedQuotas @PackageId = @PackageID
EXEC MakeCacheAllocatedQuotas @PackageId = @ParentPackageID

SELECT
	CASE WHEN Q.QuotaID < 60000 or Q.QuotaID > 69999 THEN str(Q.QuotaOrder) ELSE Q.QuotaDescription END,
	Q.QuotaID,
	Q.GroupID,
	RG.GroupName,
	Q.QuotaName,
	Q.QuotaDescription,
	Q.QuotaTypeID,
	QuotaValue = dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID),
	ParentQuotaValue = dbo.GetPackageAllocatedQuota(@ParentPackageID, Q.QuotaID),
	
	
	ISNULL(dbo.CalculateQuotaUsage(@PackageID, Q.QuotaID), 0) AS QuotaUsedValue
FROM Quotas AS Q
INNER JOIN ResourceGroups AS RG ON Q.GroupID = RG.GroupID


WHERE (Q.HideQuota IS NULL OR Q.HideQuota = 0)
	AND	(
		Q.QuotaID between 60000 and 69999 and Q.QuotaTypeID = 2 and (dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID) <> 0)
		OR
		Q.QuotaID between 60000 and 69999 and Q.QuotaTypeID <> 2
		OR
		NOT Q.QuotaID between 60000 and 69999
	)
ORDER BY 1

RETURN
            ");

        }
        public override void Down()
        {
            // The procedure's earlier body is not kept, so a downgrade past 2053 stops with
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
