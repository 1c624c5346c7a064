using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// 16235: the oldest available restore point per protection unit.
    /// Nullable: units synced before this column existed stay unknown until the next sync
    /// visits them.
    /// Re-run safe: the column is added only when missing.
    /// </summary>
    [Migration(4903, "#16235: Microsoft 365 Backup - oldest available restore point per protection unit")]
    public class Migration4903 : Migration
    {
        /// <summary>
        /// Applies the migration
        /// </summary>
        public override void Up()
        {
            // The column is nullable, so existing rows need no backfill and adding it does not
            // rewrite them with a default. The sys.columns check makes a rerun a no-op.
            this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns
               WHERE [object_id] = OBJECT_ID(N'[dbo].[AzureBackupsProtectedItemMicrosoft365Backups]')
                 AND [name] = N'OldestRestorePointDateTime')
BEGIN
    ALTER TABLE [dbo].[AzureBackupsProtectedItemMicrosoft365Backups]
        ADD [OldestRestorePointDateTime] DATETIME NULL
END
");
        }

        /// <summary>
        /// Reverts the migration
        /// </summary>
        public override void Down()
        {
            // The existence check lets Down run against a database where the column was never
            // added.
            this.Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.columns
           WHERE [object_id] = OBJECT_ID(N'[dbo].[AzureBackupsProtectedItemMicrosoft365Backups]')
             AND [name] = N'OldestRestorePointDateTime')
BEGIN
    ALTER TABLE [dbo].[AzureBackupsProtectedItemMicrosoft365Backups]
        DROP COLUMN [OldestRestorePointDateTime]
END
");
        }
    }
}
