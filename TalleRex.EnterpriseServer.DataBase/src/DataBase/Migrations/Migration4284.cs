/*
 * Adds covering indexes for backup lookups by device: job sessions by device and creation time
 * carrying JobId, and restore points by device and object carrying StorageId.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4284, "Optimize Veeam Azure Backups")]
    public class Migration4284 : Migration
    {
        public override void Up()
        {
            // Each step first checks sys.indexes by name and table, so a rerun changes nothing.
            // The restore-point index is dropped under its JobSession-prefixed name and created
            // again under a name matching its table.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.indexes WHERE name = 'IX_DeviceBackupJobSession_DeviceId_CreationTime' AND object_id = OBJECT_ID('DeviceBackupJobSession'))
BEGIN
	CREATE NONCLUSTERED INDEX IX_DeviceBackupJobSession_DeviceId_CreationTime
    ON [dbo].[DeviceBackupJobSession] ([DeviceId],[CreationTime])
    INCLUDE ([JobId])
END
GO

IF EXISTS(SELECT * FROM sys.indexes WHERE name = 'IX_DeviceBackupJobSession_DeviceId_ObjectId' AND object_id = OBJECT_ID('DeviceBackupRestorePoint'))
BEGIN
    DROP INDEX IX_DeviceBackupJobSession_DeviceId_ObjectId ON [dbo].[DeviceBackupRestorePoint]
END
GO

IF NOT EXISTS(SELECT * FROM sys.indexes WHERE name = 'IX_DeviceBackupRestorePoint_DeviceId_ObjectId' AND object_id = OBJECT_ID('DeviceBackupRestorePoint'))
BEGIN
    CREATE NONCLUSTERED INDEX IX_DeviceBackupRestorePoint_DeviceId_ObjectId
    ON [dbo].[DeviceBackupRestorePoint] ([DeviceId],[ObjectId])
    INCLUDE ([StorageId])
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
