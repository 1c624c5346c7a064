/*
 * Adds a nullable DeletedAt column to SharepointOnlineOneDriveShortcuts. COL_LENGTH is NULL while
 * the column is missing, so a rerun skips the ALTER.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4939, "Bug 15571: Logical delete for OneDrive shortcut configurations")]
    public class Migration4939 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF COL_LENGTH('dbo.SharepointOnlineOneDriveShortcuts', 'DeletedAt') IS NULL
    ALTER TABLE dbo.SharepointOnlineOneDriveShortcuts ADD DeletedAt DATETIME2 NULL;
GO");
        }

        public override void Down()
        {
        }
    }
}
