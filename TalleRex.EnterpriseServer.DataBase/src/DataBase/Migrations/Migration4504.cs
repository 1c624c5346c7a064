/*
 * Replaces the CheckExceedingQuota SQL function. It reports how far the direct child packages of a
 * package use a quota beyond the package's own allocation, which comes from
 * GetPackageAllocatedQuota. Usage is summed from three sources: children on their plan's quotas,
 * children with overridden quotas, and active add-ons.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4504, "Bug 13320: [Account > Hosting Add-ons] Reseller -> Hosting Add-ons: Can create/import products outside reseller catalog and pick unrestricted resources")]
    public class Migration4504 : Migration
    {
        /// <summary>
        /// ALTER FUNCTION needs the function to exist already, and the script replaces its whole
        /// body.
        /// </summary>
        public override void Up()
        {
            // Unlimited (-1) and enabled boolean (type 1) quotas return 0 at once. For type 4,
            // each source yields its largest value and the result is the largest of the three.
            // Other types add the sources, multiplying add-on values by their quantity and
            // counting missing sources as 0. Example: allocation 10, plan children 6, override
            // children 3, and one active add-on of 2 bought twice give 6 + 3 + 4 = 13, so 3 is
            // returned; a negative result means headroom.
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

-- check unlimited quota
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
SELECT @UsedPlans = CASE WHEN @QuotaTypeID = 4 THEN MAX(HPQ.QuotaValue) ELSE SUM(HPQ.QuotaValue) END
FROM Packages AS P
INNER JOIN HostingPlanQuotas AS HPQ ON P.PlanID = HPQ.PlanID
WHERE HPQ.QuotaID = @QuotaID
	AND P.ParentPackageID = @PackageID
	AND P.OverrideQuotas = 0

-- overrides
SELECT @UsedOverrides = CASE WHEN @QuotaTypeID = 4 THEN MAX(PQ.QuotaValue) ELSE SUM(PQ.QuotaValue) END 
FROM Packages AS P
INNER JOIN PackageQuotas AS PQ ON P.PackageID = PQ.PackageID AND PQ.QuotaID = @QuotaID
WHERE P.ParentPackageID = @PackageID
	AND P.OverrideQuotas = 1
	
-- addons
SELECT @UsedAddons = CASE WHEN @QuotaTypeID = 4 THEN MAX(HPQ.QuotaValue) ELSE SUM(HPQ.QuotaValue * PA.Quantity) END 
FROM Packages AS P
INNER JOIN PackageAddons AS PA ON P.PackageID = PA.PackageID
INNER JOIN HostingPlanQuotas AS HPQ ON PA.PlanID = HPQ.PlanID
WHERE P.ParentPackageID = @PackageID AND HPQ.QuotaID = @QuotaID AND PA.StatusID = 1 -- active

IF @QuotaTypeID = 4
BEGIN
	SET @UsedQuantity = isnull(@UsedPlans, 0)
	IF @UsedQuantity < isnull(@UsedOverrides, 0) 
		SET @UsedQuantity = isnull(@UsedOverrides, 0)
	IF @UsedQuantity < isnull(@UsedAddons, 0)
		SET @UsedQuantity = isnull(@UsedAddons, 0)
END
ELSE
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
