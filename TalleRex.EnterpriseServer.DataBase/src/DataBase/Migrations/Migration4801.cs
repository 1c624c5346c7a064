/*
 * Sets the six Documentation quotas to 0 in every plan and package except the license's own. This
 * applies only to quotas whose allocation for package 1 is 0. It also sets their default to 0, so
 * new plans start with them off.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4801, "#14775 Disable Documentation quotas in child plans/packages where the license disables them; stop new plans defaulting them on")]
    public class Migration4801 : Migration
    {
        public override void Up()
        {
            // Each quota is judged on its own, so a license that disables Notes but not Photos
            // zeroes only Notes. The QuotaValue <> 0 and DefaultValue guards leave rows that are
            // already zero alone, so rerunning changes nothing, and a name missing from Quotas is
            // simply skipped.
            Execute.Sql(@"
-- 1. Resolve the six Documentation QuotaIDs by name
DECLARE @DocQuotas TABLE (QuotaID INT PRIMARY KEY);
INSERT INTO @DocQuotas (QuotaID)
SELECT QuotaID FROM [Quotas]
WHERE QuotaName IN (
    'Documentation.Assets',
    'Documentation.Documents',
    'Documentation.Notes',
    'Documentation.Photos',
    'Documentation.Passwords',
    'Documentation.Certificates'
);

-- License Plan = the plan attached to the server-admin package (#1)
DECLARE @LicensePlanId INT = (SELECT PlanID FROM [Packages] WHERE PackageID = 1);

-- 2. Keep only the features the LICENSE disables (per-quota; handles mixed states)
DECLARE @DisabledQuotas TABLE (QuotaID INT PRIMARY KEY);
INSERT INTO @DisabledQuotas (QuotaID)
SELECT dq.QuotaID
FROM @DocQuotas dq
WHERE dbo.GetPackageAllocatedQuota(1, dq.QuotaID) = 0;   -- license gate

-- 3a. Zero child HostingPlanQuotas (exclude the License Plan; idempotency guard)
UPDATE hpq
SET hpq.QuotaValue = 0
FROM [HostingPlanQuotas] hpq
INNER JOIN @DisabledQuotas d ON hpq.QuotaID = d.QuotaID
WHERE hpq.PlanID <> @LicensePlanId
  AND hpq.QuotaValue <> 0;

-- 3b. Zero child PackageQuotas (exclude package #1; idempotency guard)
UPDATE pq
SET pq.QuotaValue = 0
FROM [PackageQuotas] pq
INNER JOIN @DisabledQuotas d ON pq.QuotaID = d.QuotaID
WHERE pq.PackageID <> 1
  AND pq.QuotaValue <> 0;

-- 4. Stop newly created plans defaulting these back ON (ONLY for license-disabled quotas)
UPDATE [Quotas]
SET DefaultValue = 0
WHERE QuotaID IN (SELECT QuotaID FROM @DisabledQuotas)
  AND (DefaultValue IS NULL OR DefaultValue <> 0);
");
        }
        /// <summary>
        /// Empty, so zeroed values are not restored on rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
