using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 4760 is what the runner orders and records this migration by, not the number in the
    /// file name; each version may appear only once across all migrations.
    /// </summary>
    [Migration(4760, "#14414 - Allow same Intune app name across different customers")]
    public class Migration4760 : Migration
    {
        /// <summary>
        /// Both steps are guarded by catalog checks, so rerunning against a database that already
        /// has the composite index changes nothing.
        /// </summary>
        public override void Up()
        {
            // SQL Server's composite UNIQUE INDEX treats (NULL, X) + (NULL, X) as duplicates,
            // so a single composite index gives us:
            //   * (OrgItemId=1, Name="X") and (OrgItemId=2, Name="X")  → both allowed (different prefix)
            //   * (OrgItemId=NULL, Name="Y") + (OrgItemId=NULL, Name="Y") → second insert blocked
            //   * (OrgItemId=1, Name="X") + (OrgItemId=1, Name="X")    → second insert blocked
            //
            // No filtered index needed.

            Execute.Sql(@"
-- Drop the old single-column uniqueness rule, whichever shape it has.
-- Case 1: backed by a UNIQUE KEY constraint (EF created it as UNIQUE NONCLUSTERED on a key).
IF EXISTS (
    SELECT 1 FROM sys.key_constraints
    WHERE name = 'IX_IntuneApps_Name'
      AND parent_object_id = OBJECT_ID('dbo.IntuneApps'))
BEGIN
    ALTER TABLE dbo.IntuneApps DROP CONSTRAINT IX_IntuneApps_Name;
END
-- Case 2: a plain unique index (no backing constraint).
ELSE IF EXISTS (
    SELECT 1 FROM sys.indexes
    WHERE name = 'IX_IntuneApps_Name'
      AND object_id = OBJECT_ID('dbo.IntuneApps'))
BEGIN
    DROP INDEX IX_IntuneApps_Name ON dbo.IntuneApps;
END

-- Add the new composite uniqueness. SQL Server's composite UNIQUE INDEX treats
-- (NULL, X) + (NULL, X) as duplicates, so this single index enforces both
-- ""globals unique among globals"" and ""unique within each customer"".
IF NOT EXISTS (
    SELECT 1 FROM sys.indexes
    WHERE name = 'IX_IntuneApps_OrgItemId_Name'
      AND object_id = OBJECT_ID('dbo.IntuneApps'))
BEGIN
    CREATE UNIQUE INDEX IX_IntuneApps_OrgItemId_Name ON dbo.IntuneApps(OrgItemId, Name);
END
");
        }

        /// <summary>
        /// Down is empty, so rolling back leaves the composite index in place and does not restore
        /// single-column name uniqueness.
        /// </summary>
        public override void Down()
        {
        }
    }
}
