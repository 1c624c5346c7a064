/*
 * Trims surrounding spaces from shortcut and override names in place. DATALENGTH is compared
 * because LEN ignores trailing spaces. Names made only of spaces are skipped and kept as they are,
 * and rollback changes nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4929, "Bug 15571: Trim leading/trailing spaces from OneDrive shortcut names")]
    public class Migration4929 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
UPDATE dbo.SharepointOnlineOneDriveShortcuts
SET Name = LTRIM(RTRIM(Name))
WHERE Name IS NOT NULL
  AND DATALENGTH(Name) <> DATALENGTH(LTRIM(RTRIM(Name)))
  AND LTRIM(RTRIM(Name)) <> '';
GO

UPDATE dbo.SharepointOnlineOneDriveShortcutOverride
SET Name = LTRIM(RTRIM(Name))
WHERE Name IS NOT NULL
  AND DATALENGTH(Name) <> DATALENGTH(LTRIM(RTRIM(Name)))
  AND LTRIM(RTRIM(Name)) <> '';
GO");
        }

        public override void Down()
        {
        }
    }
}
