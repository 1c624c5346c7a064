/*
 * Deletes OneDrive shortcut configs whose name is 'Forms' after trimming surrounding spaces, but
 * only those with no row in SharepointOnlineOneDriveShortcutUsers. Their rows in
 * SharepointOnlineOneDriveShortcutOverride are deleted first. Down throws, so the deleted rows
 * cannot be restored by the migrator.
 */
using System;
using TalleRex.EnterpriseServer.Code;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Bug 14538: delete pre-existing OneDrive shortcut configs (and their
	/// overrides) whose name trims to the reserved 'Forms'. Scoped to
	/// Name = 'Forms' exactly (LTRIM/RTRIM) and to configs that never
	/// produced a user-shortcut: if any row exists in
	/// SharepointOnlineOneDriveShortcutUsers for the config, the config
	/// is left alone.
	/// </summary>
	[MigrationAttribute(4784, "Bug 14538: Remove OneDrive shortcut configs with the reserved name 'Forms' that were never provisioned")]
	public class Migration4784 : FluentMigrator.Migration
	{
		public override void Up()
		{
			// The override rows go first so that no override still points at a shortcut when the
			// shortcut is deleted. Both statements use the same trim and NOT EXISTS test, so they
			// select the same shortcuts. For example, ' Forms ' matches, while 'Forms2' does not.
			this.Execute.Sql(@"
DELETE o
FROM dbo.SharepointOnlineOneDriveShortcutOverride o
INNER JOIN dbo.SharepointOnlineOneDriveShortcuts s ON s.Id = o.ShortcutId
WHERE LTRIM(RTRIM(s.Name)) = 'Forms'
  AND NOT EXISTS (
      SELECT 1 FROM dbo.SharepointOnlineOneDriveShortcutUsers u WHERE u.ShortcutId = s.Id
  );
GO

DELETE s
FROM dbo.SharepointOnlineOneDriveShortcuts s
WHERE LTRIM(RTRIM(s.Name)) = 'Forms'
  AND NOT EXISTS (
      SELECT 1 FROM dbo.SharepointOnlineOneDriveShortcutUsers u WHERE u.ShortcutId = s.Id
  );
GO");
		}

		public override void Down()
		{
			throw new System.NotSupportedException();
		}
	}
}
