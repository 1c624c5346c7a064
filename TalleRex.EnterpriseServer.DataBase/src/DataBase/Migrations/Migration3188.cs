/*
 * Redefines DeleteDevice so that, inside one transaction, it deletes the rows of nine DeviceBackup
 * tables whose DeviceId is @Id and then the Device row with that ID.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3188, "Delete Devices")]
    public class Migration3188 : Migration
    {
        public override void Up()
        {
            // Migration 3189 alters the same procedure again with these tables in a different
            // order, so this body is in effect only between the two migrations.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[DeleteDevice]
(
	@Id int
)
AS
BEGIN TRANSACTION

DELETE FROM DeviceBackupObjectHistory WHERE DeviceId=@Id
DELETE FROM DeviceBackupReportObject WHERE DeviceId=@Id
DELETE FROM DeviceBackupObject WHERE DeviceId=@Id
DELETE FROM DeviceBackupRestorePoint WHERE DeviceId=@Id
DELETE FROM DeviceBackupStorage WHERE DeviceId=@Id
DELETE FROM DeviceBackupReportObjectCopyRestorePoint WHERE DeviceId=@Id
DELETE FROM DeviceBackupReportObjectCopy WHERE DeviceId=@Id
DELETE FROM DeviceBackupJobSession WHERE DeviceId=@Id
DELETE FROM DeviceBackupJob WHERE DeviceId=@Id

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
