/*
 * Redefines CheckExceedingQuota, which reports by how much a package's direct children together
 * exceed the package's own allocation from GetPackageAllocatedQuota. A positive result is the
 * excess; zero or below means the children fit.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4498L, "Bug 13320: [Account > Hosting Add-ons] Reseller -> Hosting Add-ons: Can create/import products outside reseller catalog and pick unrestricted resources")]
    public class Migration4498 : Migration
    {

        public override void Up()
        {
            // Unlimited (-1) and enabled boolean quotas return 0 at once; a boolean at 0 falls
            // through to the numeric sum. Children that do not override are counted by plan value,
            // children that do are counted by PackageQuotas, and active addons are added for both.
            // isnull turns each missing sum into 0. Example: an allocation of 10, child plans of 4
            // and 5, and one addon of 3 with quantity 1 give 12 - 10 = 2.
            Execute.Sql(@"
ALTER FUNCTION [dbo].[CheckExceedingQuota]
(
	@PackageID int,
	@QuotaID int,
	@QuotaTypeID int
)
RETURNS int
AS
BEGIN

DECLARE @ExceedValue int
SET @ExceedValue = 0

DECLARE @PackageQuotaValue int
SET @PackageQuotaValue = dbo.GetPackageAllocatedQuota(@PackageID, @QuotaID)

-- check unlim quota
IF @PackageQuotaValue = -1 -- unlimited
RETURN 0 -- can't exceed

-- check boolean quota
IF @QuotaTypeID = 1 AND @PackageQuotaValue > 0 -- enabled
RETURN 0 -- can't exceed

-- get summary usage for the numeric quota
DECLARE @UsedQuantity int
DECLARE @UsedPlans int
DECLARE @UsedOverrides int
DECLARE @UsedAddons int

-- limited by hosting plans
SELECT @UsedPlans = SUM(HPQ.QuotaValue) FROM Packages AS P
INNER JOIN HostingPlanQuotas AS HPQ ON P.PlanID = HPQ.PlanID
WHERE HPQ.QuotaID = @QuotaID
	AND P.ParentPackageID = @PackageID
	AND P.OverrideQuotas = 0

-- overrides
SELECT @UsedOverrides = SUM(PQ.QuotaValue) FROM Packages AS P
INNER JOIN PackageQuotas AS PQ ON P.PackageID = PQ.PackageID AND PQ.QuotaID = @QuotaID
WHERE P.ParentPackageID = @PackageID
	AND P.OverrideQuotas = 1
	
-- addons
SELECT @UsedAddons = SUM(HPQ.QuotaValue * PA.Quantity)
FROM Packages AS P
INNER JOIN PackageAddons AS PA ON P.PackageID = PA.PackageID
INNER JOIN HostingPlanQuotas AS HPQ ON PA.PlanID = HPQ.PlanID
WHERE P.ParentPackageID = @PackageID AND HPQ.QuotaID = @QuotaID AND PA.StatusID = 1 -- active

--SET @UsedQuantity = (SELECT SUM(dbo.GetPackageAllocatedQuota(PackageID, @QuotaID)) FROM Packages WHERE ParentPackageID = @PackageID)
	
SET @UsedQuantity = isnull(@UsedPlans, 0) + isnull(@UsedOverrides, 0) + isnull(@UsedAddons, 0)
	
IF @UsedQuantity IS NULL
RETURN 0 -- can exceed

SET @ExceedValue = @UsedQuantity - @PackageQuotaValue

RETURN @ExceedValue
END
            ");
        }

        public override void Down()
        {
        }


    }
}
