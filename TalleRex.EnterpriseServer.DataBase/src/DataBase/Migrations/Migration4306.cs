/*
 * Adds a required ShortcutName to SharepointOnlineOneDriveShortcutUsers, makes DriveItemId
 * required, and creates SharepointOnlineOneDriveShortcutOverride to hold a per-user name for a
 * shortcut. Each batch is guarded by an existence check, so a second run skips it.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4306, "#5671: Cloud Folders based on Sharepoint Online")]
    public class Migration4306 : Migration
    {
        public override void Up()
        {
            // Rows with a NULL or empty DriveItemId are deleted before DriveItemId becomes NOT
            // NULL, because the ALTER COLUMN would fail on NULLs otherwise. Existing rows receive
            // the '<to_update>' placeholder from the new column's default.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'ShortcutName' AND [object_id] = OBJECT_ID(N'SharepointOnlineOneDriveShortcutUsers'))
BEGIN
    ALTER TABLE [dbo].SharepointOnlineOneDriveShortcutUsers ADD ShortcutName nvarchar(256) NOT NULL DEFAULT '<to_update>';
    DELETE FROM SharepointOnlineOneDriveShortcutUsers WHERE DriveItemId IS NULL OR DriveItemId = '';
    ALTER TABLE [dbo].SharepointOnlineOneDriveShortcutUsers ALTER COLUMN DriveItemId nvarchar(512) NOT NULL;
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'SharepointOnlineOneDriveShortcutOverride')
BEGIN
	CREATE TABLE [dbo].[SharepointOnlineOneDriveShortcutOverride](
		[Id] int NOT NULL PRIMARY KEY IDENTITY(1,1),		
		[UserPrincipalName] nvarchar(256),
		[ShortcutId] int NOT NULL,
        [Name] nvarchar(256) NULL,
		FOREIGN KEY (ShortcutId)  REFERENCES [dbo].[SharepointOnlineOneDriveShortcuts] ([Id]),
	)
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
