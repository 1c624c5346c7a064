/*
 * Replaces the body of the existing GetPackageAvailableQuota scalar function with ALTER FUNCTION,
 * so Up fails if that function is not yet defined. Down throws, so the previous body cannot be
 * restored by a rollback.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    [Migration(4719, "#14254 Type 4 Quota incorrectly validates Fix")]
    public class Migration4719 : FluentMigrator.Migration
    {
		#region Methods
        /// <summary>
        /// Throws NotSupportedException, so a FluentMigrator rollback that reaches version 4719
        /// stops here.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The SQL is an interpolated verbatim string that has no holes, so any brace added to it
        /// must be doubled.
        /// </summary>
        public override void Up()
        {
			// The body reads the allocation from GetPackageAllocatedQuota. It returns -1 when that
			// value is -1 and otherwise returns the allocated value as it stands. The parameter
			// list keeps @PackageID, @QuotaID and @QuotaTypeID, so callers do not change.
			Execute.Sql($@"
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
						RETURN -1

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
		#endregion
    }
}
