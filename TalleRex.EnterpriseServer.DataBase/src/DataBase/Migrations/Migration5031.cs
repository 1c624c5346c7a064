/*
 * Replaces the body of the Packages trigger that clears cached quota rows. Up adds an early
 * RETURN, so an UPDATE that leaves every row's PlanID, ParentPackageID and OverrideQuotas as they
 * were clears nothing. Down restores the body that clears on every insert, update and delete. Each
 * direction has two scripts chosen by MigrationHelper.SupportsMemoryTables, and the two differ
 * only in the WITH (SNAPSHOT) hint on the delete from CacheAllocatedQuotas.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(5031, "#18352 CacheAllocatedQuotaPackagesTrigger: keep the cache when no quota column changed")]
    public class Migration5031 : Migration
    {
        public override void Up()
        {
            // True selects the scripts with the SNAPSHOT hint, and the same test picks between the
            // two Down scripts.
            if (MigrationHelper.SupportsMemoryTables(this))
            {
                // The early exit needs rows in both inserted and deleted, which only an UPDATE
                // gives, so an INSERT or DELETE always goes on to clear. Pairs are matched on
                // PackageID, and NOT EXISTS over INTERSECT counts a row as changed when any of its
                // three values differs, with NULL treated as equal to NULL. Example: an update
                // that touches only the names of three packages gives three unchanged pairs, so
                // the outer NOT EXISTS is true and the trigger returns. If one of them moves from
                // plan 2 to plan 3, the clearing runs for all three.
                Execute.Sql(@"
ALTER TRIGGER [dbo].[CacheAllocatedQuotaPackagesTrigger]
ON dbo.Packages
AFTER INSERT, UPDATE, DELETE
AS
   -- #18352: an UPDATE in which no row changed PlanID, ParentPackageID or OverrideQuotas keeps the cache.
   IF EXISTS (SELECT 1 FROM inserted) AND EXISTS (SELECT 1 FROM deleted)
      AND NOT EXISTS (
          SELECT 1
          FROM inserted i
          JOIN deleted d ON d.PackageID = i.PackageID
          WHERE NOT EXISTS (SELECT i.PlanID, i.ParentPackageID, i.OverrideQuotas
                            INTERSECT
                            SELECT d.PlanID, d.ParentPackageID, d.OverrideQuotas))
      RETURN

   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')
		DELETE FROM dbo.CacheAllocatedQuotas WITH (SNAPSHOT) WHERE PackageID IN
			(SELECT DISTINCT P1.PackageID
			FROM (SELECT DISTINCT PackageID FROM inserted UNION SELECT DISTINCT PackageID FROM deleted) P
			JOIN Packages P1 ON P1.PackageID IN (SELECT PackageID FROM PackagesTree(P.PackageID, 1)))
GO");
            }
            else
            {
                Execute.Sql(@"
ALTER TRIGGER [dbo].[CacheAllocatedQuotaPackagesTrigger]
ON dbo.Packages
AFTER INSERT, UPDATE, DELETE
AS
   -- #18352: an UPDATE in which no row changed PlanID, ParentPackageID or OverrideQuotas keeps the cache.
   IF EXISTS (SELECT 1 FROM inserted) AND EXISTS (SELECT 1 FROM deleted)
      AND NOT EXISTS (
          SELECT 1
          FROM inserted i
          JOIN deleted d ON d.PackageID = i.PackageID
          WHERE NOT EXISTS (SELECT i.PlanID, i.ParentPackageID, i.OverrideQuotas
                            INTERSECT
                            SELECT d.PlanID, d.ParentPackageID, d.OverrideQuotas))
      RETURN

   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')
		DELETE FROM dbo.CacheAllocatedQuotas WHERE PackageID IN
			(SELECT DISTINCT P1.PackageID
			FROM (SELECT DISTINCT PackageID FROM inserted UNION SELECT DISTINCT PackageID FROM deleted) P
			JOIN Packages P1 ON P1.PackageID IN (SELECT PackageID FROM PackagesTree(P.PackageID, 1)))
GO");
            }
        }

        public override void Down()
        {
            if (MigrationHelper.SupportsMemoryTables(this))
            {
                Execute.Sql(@"
ALTER TRIGGER [dbo].[CacheAllocatedQuotaPackagesTrigger]
ON dbo.Packages
AFTER INSERT, UPDATE, DELETE
AS
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')
		DELETE FROM dbo.CacheAllocatedQuotas WITH (SNAPSHOT) WHERE PackageID IN
			(SELECT DISTINCT P1.PackageID
			FROM (SELECT DISTINCT PackageID FROM inserted UNION SELECT DISTINCT PackageID FROM deleted) P
			JOIN Packages P1 ON P1.PackageID IN (SELECT PackageID FROM PackagesTree(P.PackageID, 1)))
GO");
            }
            else
            {
                Execute.Sql(@"
ALTER TRIGGER [dbo].[CacheAllocatedQuotaPackagesTrigger]
ON dbo.Packages
AFTER INSERT, UPDATE, DELETE
AS
   IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CacheAllocatedQuotas')
		DELETE FROM dbo.CacheAllocatedQuotas WHERE PackageID IN
			(SELECT DISTINCT P1.PackageID
			FROM (SELECT DISTINCT PackageID FROM inserted UNION SELECT DISTINCT PackageID FROM deleted) P
			JOIN Packages P1 ON P1.PackageID IN (SELECT PackageID FROM PackagesTree(P.PackageID, 1)))
GO");
            }
        }
    }
}
