/*
 * Runs dbo.DropFk for the StorageId column of DeviceBackupRestorePoint, and all the work is left
 * to that procedure.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4211, "#11736 [Telrivan] Add Alternative Index option to Ticket Sync Task")]
    public class Migration4211 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"exec dbo.DropFk @table = 'DeviceBackupRestorePoint', @column = 'StorageId'");

        }

        /// <summary>
        /// Down throws, so this step cannot be reverted.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
