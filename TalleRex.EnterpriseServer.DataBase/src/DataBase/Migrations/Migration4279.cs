/*
 * Adds IsOrphan and IsO365Account flag columns to the oversized mailbox table, each only when
 * missing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4279, "#11875 Mailboxes Space Report - CW Integration. Implement \"Auto-Close Enabled\" feature")]
    public class Migration4279 : Migration
    {
        public override void Up()
        {
            // Existing rows get the defaults: IsOrphan 0 and IsO365Account 1. Each column has its
            // own information_schema check, so if one column already exists the other is still
            // added.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ConnectWiseOversizedMailbox' AND COLUMN_NAME='IsOrphan')
BEGIN
	ALTER TABLE ConnectWiseOversizedMailbox ADD IsOrphan BIT NOT NULL DEFAULT(0)
END
GO
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ConnectWiseOversizedMailbox' AND COLUMN_NAME='IsO365Account')
BEGIN
	ALTER TABLE ConnectWiseOversizedMailbox ADD IsO365Account BIT NOT NULL DEFAULT(1)
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
