using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// WI 15391: Back Up SQL databases - standby / secondary SQL replicas marked as a
    /// property on the protected item. A Standard VM AG secondary receives read-only
    /// data-disk blob snapshots (never image templates), so "Replicas available" is
    /// true at Protect-time but the add-on only discarded it. New flag lives on the
    /// protected item: the replica may move between VMs without changing the registry
    /// CLSID. Needed by the selection window (enumerate and default-start off replicas)
    /// and the lean Protection Status list.
    /// </summary>
    [Migration(4886,
        "WI #15391: AzureBackupsProtectedItemSqls.IsReplica for standby/secondary SQL replicas")]
    public class Migration4886 : Migration
    {
        /// <summary>
        /// Because the column is NOT NULL with DEFAULT(0), existing rows are filled with 0 and
        /// start out as non-replicas. The guard makes a re-run a no-op.
        /// </summary>
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns
        WHERE [name] = N'IsReplica' AND [object_id] = OBJECT_ID(N'AzureBackupsProtectedItemSqls'))
BEGIN
	ALTER TABLE [dbo].[AzureBackupsProtectedItemSqls] ADD [IsReplica] BIT NOT NULL DEFAULT(0);
END
GO
");
        }

        /// <summary>
        /// Down is empty, so the IsReplica column stays after a rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
