/*
 * Runs one SQL script, split by GO, in three ordered phases: purge orphans, drop keys, add keys.
 * The purge has to come first because the new constraints are added WITH CHECK, and that check
 * fails while any child row points at a missing password. The drop loop has to come before the
 * adds so that no older key on PasswordId is left beside the cascading one.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// Cascade password history, log and share history on password delete.
/// Purges orphaned rows left over from before the CASCADE rule, then switches the three
/// Passwords child FKs to ON DELETE CASCADE.
/// </summary>
[Migration(5006, "#14501 Cascade password history, log and share history on password delete")]
public class Migration5006 : Migration
{
	public override void Up()
	{
		// The loop picks one foreign key per pass from the three child tables that reference
		// Passwords and is not already a named key with delete_referential_action 1, drops it
		// through dynamic SQL, and repeats. Resetting @Key to NULL each pass is what ends the
		// loop, because SELECT leaves the variable unchanged when no row matches. A named key
		// without cascade is also dropped, so the IF NOT EXISTS blocks below recreate it with ON
		// DELETE CASCADE. A key that is already named and cascading is kept, so a second run drops
		// nothing.
		Execute.Sql("""

DELETE h
FROM [dbo].[PasswordsHistory] h
WHERE NOT EXISTS (SELECT 1 FROM [dbo].[Passwords] p WHERE p.[ID] = h.[PasswordId])
GO

DELETE l
FROM [dbo].[PasswordsLog] l
WHERE NOT EXISTS (SELECT 1 FROM [dbo].[Passwords] p WHERE p.[ID] = l.[PasswordId])
GO

DELETE s
FROM [dbo].[PasswordsShareHistory] s
WHERE NOT EXISTS (SELECT 1 FROM [dbo].[Passwords] p WHERE p.[ID] = s.[PasswordId])
GO

DECLARE @Table sysname
DECLARE @Key sysname
DECLARE @Sql nvarchar(max)

WHILE 1 = 1
BEGIN
    SET @Key = NULL

    SELECT TOP (1) @Table = OBJECT_NAME(fk.parent_object_id), @Key = fk.name
    FROM sys.foreign_keys fk
    WHERE fk.referenced_object_id = OBJECT_ID(N'dbo.Passwords')
      AND fk.parent_object_id IN (OBJECT_ID(N'dbo.PasswordsHistory'),
                                  OBJECT_ID(N'dbo.PasswordsLog'),
                                  OBJECT_ID(N'dbo.PasswordsShareHistory'))
      AND NOT (fk.delete_referential_action = 1
               AND fk.name IN (N'FK_PasswordsHistory_PasswordId_Passwords_ID',
                               N'FK_PasswordsLog_PasswordId_Passwords_ID',
                               N'FK_PasswordsShareHistory_PasswordId_Passwords_ID'))

    IF @Key IS NULL
        BREAK

    SET @Sql = N'ALTER TABLE [dbo].' + QUOTENAME(@Table) + N' DROP CONSTRAINT ' + QUOTENAME(@Key)
    EXEC sys.sp_executesql @Sql
END
GO

IF NOT EXISTS (SELECT 1 FROM sys.foreign_keys
               WHERE name = N'FK_PasswordsHistory_PasswordId_Passwords_ID'
                 AND parent_object_id = OBJECT_ID(N'dbo.PasswordsHistory'))
BEGIN
    ALTER TABLE [dbo].[PasswordsHistory] WITH CHECK
        ADD CONSTRAINT [FK_PasswordsHistory_PasswordId_Passwords_ID] FOREIGN KEY ([PasswordId])
        REFERENCES [dbo].[Passwords] ([ID])
        ON DELETE CASCADE
END
GO

IF NOT EXISTS (SELECT 1 FROM sys.foreign_keys
               WHERE name = N'FK_PasswordsLog_PasswordId_Passwords_ID'
                 AND parent_object_id = OBJECT_ID(N'dbo.PasswordsLog'))
BEGIN
    ALTER TABLE [dbo].[PasswordsLog] WITH CHECK
        ADD CONSTRAINT [FK_PasswordsLog_PasswordId_Passwords_ID] FOREIGN KEY ([PasswordId])
        REFERENCES [dbo].[Passwords] ([ID])
        ON DELETE CASCADE
END
GO

IF NOT EXISTS (SELECT 1 FROM sys.foreign_keys
               WHERE name = N'FK_PasswordsShareHistory_PasswordId_Passwords_ID'
                 AND parent_object_id = OBJECT_ID(N'dbo.PasswordsShareHistory'))
BEGIN
    ALTER TABLE [dbo].[PasswordsShareHistory] WITH CHECK
        ADD CONSTRAINT [FK_PasswordsShareHistory_PasswordId_Passwords_ID] FOREIGN KEY ([PasswordId])
        REFERENCES [dbo].[Passwords] ([ID])
        ON DELETE CASCADE
END
GO

""");
	}

	public override void Down() => throw new System.NotSupportedException();
}
