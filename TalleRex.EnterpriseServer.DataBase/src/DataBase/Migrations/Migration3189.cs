/*
 * Redefines DeleteDevice to delete, in one transaction, the DeviceBackup rows for @Id in a new
 * order and then the Device row, replacing the body set by migration 3188.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3189, "Delete Devices")]
    public class Migration3189 : Migration
    {
        public override void Up()
        {
            // Report object copies and their restore points go first, then restore points,
            // storage, job sessions and jobs, and last the backup objects with their history and
            // report objects. An unknown @Id deletes nothing and still commits.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[DeleteDevice]
(
	@Id int
)
AS
BEGIN TRANSACTION

DELETE FROM DeviceBackupReportObjectCopyRestorePoint WHERE DeviceId=@Id
DELETE FROM DeviceBackupReportObjectCopy WHERE DeviceId=@Id

DELETE FROM DeviceBackupRestorePoint WHERE DeviceId=@Id
DELETE FROM DeviceBackupStorage WHERE DeviceId=@Id
DELETE FROM DeviceBackupJobSession WHERE DeviceId=@Id
DELETE FROM DeviceBackupJob WHERE DeviceId=@Id

DELETE FROM DeviceBackupObjectHistory WHERE DeviceId=@Id
DELETE FROM DeviceBackupReportObject WHERE DeviceId=@Id
DELETE FROM DeviceBackupObject WHERE DeviceId=@Id

DELETE FROM Device
WHERE ID = @Id

COMMIT TRANSACTION
GO
");
        }

        public override void Down()
        {
        }
    }
}
