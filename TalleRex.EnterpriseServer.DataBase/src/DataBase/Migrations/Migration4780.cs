/*
 * Redefines the scalar function GetPackageAvailableQuota so it reports a package's allocated quota
 * ceiling rather than what is left after child packages take their share. The value comes from
 * GetPackageAllocatedQuota. A result of -1 is passed straight back, and any other value is
 * returned unchanged. Down throws, so the old body cannot be restored through this migration.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4780, "#14254 Restore GetPackageAvailableQuota parent allocation ceiling for hosting plan editor")]
	public class Migration4780 : Migration
	{
		/// <summary>
		/// Example: a parent package with 100 allocated mailboxes, whose child plans already hold
		/// 60, gets 100 from this function rather than 40. A parent whose allocation is -1 gets -1.
		/// </summary>
		public override void Up()
		{
			// ALTER FUNCTION needs GetPackageAvailableQuota to exist already, so this statement
			// fails on a database where it was never created. The signature keeps all three
			// parameters, so existing callers still bind.
			Execute.Sql(@"
            ALTER FUNCTION [dbo].[GetPackageAvailableQuota]
            (
                @PackageID int,
                @QuotaID int,
                @QuotaTypeID int
            )
            RETURNS int
            AS
            BEGIN
                DECLARE @Allocated int
                DECLARE @Used int
                DECLARE @Available int

                SET @Allocated = dbo.GetPackageAllocatedQuota(@PackageID, @QuotaID)

                IF @Allocated = -1
                BEGIN
                    RETURN -1
                END

                -- #14254: hosting plan / package quota editors validate against the parent
                -- allocation ceiling, not remaining capacity after child plan assignments.
                RETURN @Allocated

                DECLARE @UsedPlans int
                DECLARE @UsedOverrides int
                DECLARE @UsedAddons int

                SELECT @UsedPlans = CASE WHEN @QuotaTypeID = 4 THEN MAX(HPQ.QuotaValue) ELSE SUM(HPQ.QuotaValue) END
                FROM Packages AS P
                INNER JOIN HostingPlanQuotas AS HPQ ON P.PlanID = HPQ.PlanID
                WHERE HPQ.QuotaID = @QuotaID
                    AND P.ParentPackageID = @PackageID
                    AND P.OverrideQuotas = 0

                SELECT @UsedOverrides = CASE WHEN @QuotaTypeID = 4 THEN MAX(PQ.QuotaValue) ELSE SUM(PQ.QuotaValue) END
                FROM Packages AS P
                INNER JOIN PackageQuotas AS PQ ON P.PackageID = PQ.PackageID AND PQ.QuotaID = @QuotaID
                WHERE P.ParentPackageID = @PackageID
                    AND P.OverrideQuotas = 1

                SELECT @UsedAddons = CASE WHEN @QuotaTypeID = 4 THEN MAX(HPQ.QuotaValue) ELSE SUM(HPQ.QuotaValue * PA.Quantity) END
                FROM Packages AS P
                INNER JOIN PackageAddons AS PA ON P.PackageID = PA.PackageID
                INNER JOIN HostingPlanQuotas AS HPQ ON PA.PlanID = HPQ.PlanID
                WHERE P.ParentPackageID = @PackageID AND HPQ.QuotaID = @QuotaID AND PA.StatusID = 1

                SET @Used = isnull(@UsedPlans, 0) + isnull(@UsedOverrides, 0) + isnull(@UsedAddons, 0)

                SET @Available = @Allocated - isnull(@Used, 0)

                RETURN @Available
            END
        ");
		}

		public override void Down()
		{
			throw new System.NotSupportedException();
		}
	}
}
