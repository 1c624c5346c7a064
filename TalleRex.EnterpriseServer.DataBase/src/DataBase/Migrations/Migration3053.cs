/*
 * Creates a table that extends AzureBackupsProtectedItems rows with SQL-specific backup fields,
 * but only if the table is absent.
 */
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3053, "#2721: AzureBackups: SQL server")]

    public class Migration3053 : Migration
    {
        public override void Up()
        {
            // ProtectedItemId is both the primary key and the foreign key. Each protected item
            // therefore has at most one row here, and that row is deleted with its parent.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureBackupsProtectedItemSqls')
BEGIN
	CREATE TABLE [dbo].[AzureBackupsProtectedItemSqls](
		[ProtectedItemId] int PRIMARY KEY NOT NULL,
		[LastBackupTime] datetime NULL,
		[Location] nvarchar(50),
		[Backups] nvarchar(max),
		FOREIGN KEY (ProtectedItemId) REFERENCES AzureBackupsProtectedItems(Id) ON DELETE CASCADE
	)
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
