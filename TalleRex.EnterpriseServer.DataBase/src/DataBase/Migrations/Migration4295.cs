/*
 * Redefines DeleteDevice so that removing a device also clears its ApplicationsDevices rows,
 * alongside its backup data, before deleting the Device row.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4295, "12256, [Settings > Devices] Step 1. Implement for Unwanted Apps, All Applications list table in the DB and CP")]
    public class Migration4295 : Migration
    {
        public override void Up()
        {
            // XACT_ABORT ON makes a failing statement roll back the whole transaction, so an error
            // leaves the device and its rows as they were. Rows keyed by the device id go first
            // and the Device row last.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[DeleteDevice]
(
	@Id int
)
AS
SET XACT_ABORT ON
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

DELETE FROM ApplicationsDevices WHERE DeviceId=@Id

DELETE FROM Device
WHERE ID = @Id

COMMIT TRANSACTION
GO
");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
