/*
 * Adds a non-null IsArchived bit column to VeeamO365Objects, with existing and new rows defaulting
 * to 0, and skips the ALTER when INFORMATION_SCHEMA.COLUMNS already lists that column for a table
 * of that name.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4204, "#11653: [Organizations > Backups > Veeam Backups] Implement ability to archive O365 objects")]
    public class Migration4204 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE  TABLE_NAME = 'VeeamO365Objects' AND COLUMN_NAME = 'IsArchived')
BEGIN
	ALTER TABLE [dbo].VeeamO365Objects ADD IsArchived bit not null default(0);
END
GO");
        }

        public override void Down()
        {
        }
    }
}
