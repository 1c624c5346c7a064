/*
 * Creates the SharepointOnlineOneDriveShortcutSyncStatus table, which holds one row per shortcut
 * and user principal name. Each row stores a status code, an optional message and the time of the
 * last sync. Down throws, so the table is never dropped by the migrator.
 */
using System;
using TalleRex.EnterpriseServer.Code;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Bug 14538 UI: per-user repair status table so per-user shortcut
	/// failures can be surfaced in the UI.
	/// </summary>
	[MigrationAttribute(4785, "Bug 14538: Per-user OneDrive shortcut repair status, surfaced in the UI")]
	public class Migration4785 : FluentMigrator.Migration
	{
		public override void Up()
		{
			// The existence check matches on table name only, so a rerun skips creation. The
			// unique key on (ShortcutId, UserPrincipalName) means a writer must update an existing
			// row rather than insert a second one. ON DELETE CASCADE removes status rows when
			// their shortcut is deleted. LastSyncDate falls back to sysutcdatetime() when an
			// insert omits it.
			this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'SharepointOnlineOneDriveShortcutSyncStatus')
BEGIN
    CREATE TABLE [dbo].[SharepointOnlineOneDriveShortcutSyncStatus](
        [Id] int NOT NULL PRIMARY KEY IDENTITY(1,1),
        [ShortcutId] int NOT NULL,
        [UserPrincipalName] nvarchar(256) NOT NULL,
        [Status] tinyint NOT NULL,
        [Message] nvarchar(max) NULL,
        [LastSyncDate] datetime2 NOT NULL CONSTRAINT [DF_SharepointOnlineOneDriveShortcutSyncStatus_LastSyncDate] DEFAULT (sysutcdatetime()),
        CONSTRAINT [FK_SharepointOnlineOneDriveShortcutSyncStatus_Shortcut]
            FOREIGN KEY ([ShortcutId]) REFERENCES [dbo].[SharepointOnlineOneDriveShortcuts] ([Id]) ON DELETE CASCADE,
        CONSTRAINT [UQ_SharepointOnlineOneDriveShortcutSyncStatus_Shortcut_Upn]
            UNIQUE ([ShortcutId], [UserPrincipalName])
    )
END
GO");
		}

		public override void Down()
		{
			throw new System.NotSupportedException();
		}
	}
}
