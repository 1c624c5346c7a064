/*
 * Gives packages linked to hosting plans that include the Documentation resource group, and the
 * direct parent of each such package, access to that group and a value of 1 for six Documentation
 * quotas. The script looks up the group by name and stops with a printed message when it is
 * missing, because every later step needs its GroupID. It then collects the target package IDs,
 * adds PackageResources rows, and finally updates and inserts PackageQuotas rows. Down is empty.
 */
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    [Migration(4713, "#14132 Add Documentation quotas for Hosting Plans Packages (Follow-up to Migration 4641)")]
    public class Migration4713 : Migration
    {
        public override void Up()
        {
            // Parents are added in a single pass, so only one level up is covered. If plan package
            // 5 has parent 2, and 2 has parent 1, the targets are 5 and 2 but not 1. Resource and
            // quota rows are inserted only for packages that already have at least one row in the
            // table concerned, so a package with no PackageResources or PackageQuotas rows gets no
            // inserts there. Existing Documentation resource rows are not duplicated.
            const string query = @"
                -- Retrieve GroupID for the 'Documentation' resource group

                DECLARE @DocGroupID INT;
                SELECT @DocGroupID = GroupID FROM [ResourceGroups] WHERE GroupName = 'Documentation';

                IF @DocGroupID IS NULL
                BEGIN
                    PRINT 'Group ""Documentation"" not found. Skipping...';
                    RETURN;
                END

                -- 1. Identify target PackageIDs
                DECLARE @TargetPackages TABLE (PackageID INT);

                -- Collect PackageIDs from HostingPlans where the plan includes the Documentation group

                INSERT INTO @TargetPackages (PackageID)
                SELECT DISTINCT hp.PackageID
                FROM [HostingPlanResources] hpr
                INNER JOIN [HostingPlans] hp ON hpr.PlanID = hp.PlanID
                WHERE hpr.GroupID = @DocGroupID AND hp.PackageID IS NOT NULL;

                -- Include ParentPackageIDs from the Packages table to ensure hierarchy consistency

                INSERT INTO @TargetPackages (PackageID)
                SELECT DISTINCT p.ParentPackageID
                FROM [Packages] p
                INNER JOIN @TargetPackages tp ON p.PackageID = tp.PackageID
                WHERE p.ParentPackageID IS NOT NULL 
                  AND p.ParentPackageID NOT IN (SELECT PackageID FROM @TargetPackages);

                -- 2. Insert into PackageResources (ONLY if the package already has existing resource records)

                INSERT INTO [PackageResources] (PackageID, GroupID, CalculateDiskSpace, CalculateBandwidth)
                SELECT tp.PackageID, @DocGroupID, 1, 1
                FROM @TargetPackages tp
                WHERE EXISTS (
                    -- Ensure the package is already initialized with at least one resource record
                    SELECT 1 FROM [PackageResources] pr_exist 
                    WHERE pr_exist.PackageID = tp.PackageID
                )
                AND NOT EXISTS (
                    -- Prevent duplicate entries for the Documentation group
                    SELECT 1 FROM [PackageResources] pr 
                    WHERE pr.PackageID = tp.PackageID AND pr.GroupID = @DocGroupID
                );

                -- 3. Retrieve relevant QuotaIDs for the Documentation group

                DECLARE @TargetQuotas TABLE (QuotaID INT);
                INSERT INTO @TargetQuotas (QuotaID)
                SELECT QuotaID FROM [Quotas]
                WHERE QuotaName IN (
                    'Documentation.Assets',
                    'Documentation.Documents',
                    'Documentation.Notes',
                    'Documentation.Photos',
                    'Documentation.Passwords',
                    'Documentation.Certificates'
                );

                -- 4. Insert into PackageQuotas (ONLY if the package already has existing quota records)

                -- update existing quotas to set QuotaValue to 1
                UPDATE pq
                SET pq.QuotaValue = 1
                FROM [PackageQuotas] pq
                INNER JOIN @TargetPackages tp ON pq.PackageID = tp.PackageID
                INNER JOIN @TargetQuotas tq ON pq.QuotaID = tq.QuotaID;

                -- insert missing quotas for initialized packages
                INSERT INTO [PackageQuotas] (PackageID, QuotaID, QuotaValue)
                SELECT tp.PackageID, tq.QuotaID, 1
                FROM @TargetPackages tp
                CROSS JOIN @TargetQuotas tq
                WHERE EXISTS (
                    -- Ensure the package already has at least one quota record
                    SELECT 1 FROM [PackageQuotas] pq_exist 
                    WHERE pq_exist.PackageID = tp.PackageID
                )
                AND NOT EXISTS (
                    -- Only insert if this specific PackageID/QuotaID combination is missing
                    SELECT 1 FROM [PackageQuotas] pq_not 
                    WHERE pq_not.PackageID = tp.PackageID AND pq_not.QuotaID = tq.QuotaID
                );
            ";
            
            // Before the inserts, the UPDATE sets every existing row for those six quotas in
            // target packages to 1, overwriting any earlier value, so a limit of 10 becomes 1. The
            // insert then adds only missing package and quota pairs. If one of the six quota names
            // is absent from Quotas, that quota is simply skipped.
            Execute.Sql(query);
        }

        public override void Down()
        {
        }
    }
}
