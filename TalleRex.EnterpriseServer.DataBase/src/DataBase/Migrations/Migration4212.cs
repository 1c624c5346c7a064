/*
 * Runs dbo.DropFk for the StorageId column of DeviceBackupReportObjectCopyRestorePoint, and all
 * the work is left to that procedure.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4212, "#11736 [Telrivan] Add Alternative Index option to Ticket Sync Task - 2")]
    public class Migration4212 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"exec dbo.DropFk @table = 'DeviceBackupReportObjectCopyRestorePoint', @column = 'StorageId'");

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
