/*
 * Adds a composite nonclustered index on ManagedDevice(OrgItemId, DeviceId, ObjectId) and drops it
 * on rollback. Each step is guarded by a sys.indexes lookup on name and table, so a repeat run
 * does nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4788, "Performance: index ManagedDevice(OrgItemId, DeviceId, ObjectId) — the Azure managed-devices sync filtered by OrgItemId and matched by (DeviceId, ObjectId) against a heap (PK on Id only), forcing full table scans that drove the nightly sync to multi-hour runtimes and SQL command timeouts")]
    public class Migration4788 : Migration
    {
        public override void Up()
        {
            // Because OrgItemId comes first, a query that filters one organisation and then
            // matches a DeviceId and ObjectId pair can seek on all three keys. A query on DeviceId
            // or ObjectId alone, without OrgItemId, cannot seek on this index.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_ManagedDevice_OrgItemId_DeviceId_ObjectId'
    AND object_id = OBJECT_ID('dbo.ManagedDevice'))
BEGIN
    CREATE NONCLUSTERED INDEX [IX_ManagedDevice_OrgItemId_DeviceId_ObjectId]
    ON [dbo].[ManagedDevice] ([OrgItemId], [DeviceId], [ObjectId]);
END
GO");
        }

        public override void Down()
        {
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_ManagedDevice_OrgItemId_DeviceId_ObjectId'
    AND object_id = OBJECT_ID('dbo.ManagedDevice'))
    DROP INDEX [IX_ManagedDevice_OrgItemId_DeviceId_ObjectId] ON [dbo].[ManagedDevice];
GO");
        }
    }
}
