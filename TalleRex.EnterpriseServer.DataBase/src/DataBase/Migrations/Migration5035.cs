/*
 * Up finds the foreign keys through the catalog views, by table, referenced table and the UserId
 * column rather than by a fixed name. It drops one per loop pass with dynamic SQL until none is
 * left. Down adds back one key named FK_AssetsLog_Users when no key from AssetsLog to Users
 * exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The asset history of deleted users is kept: every foreign key
    /// from AssetsLog.UserId to Users is dropped, the UserId column keeps
    /// holding the same id.
    /// </summary>
    [Migration(5035, "#18385: Keep the asset history of deleted users (drop the AssetsLog -> Users foreign key)")]
    public class Migration5035 : Migration
    {
        public override void Up()
        {
            // SELECT into a variable leaves the variable unchanged when no row matches, so @name
            // is set to NULL before each repeat lookup. Without that, the loop would retry the
            // name it just dropped. QUOTENAME brackets the name for the dynamic statement.
            Execute.Sql(@"
DECLARE @name sysname;
DECLARE @sql nvarchar(400);

SELECT TOP (1) @name = fk.[name]
FROM sys.foreign_keys AS fk
INNER JOIN sys.foreign_key_columns AS fkc ON fkc.[constraint_object_id] = fk.[object_id]
INNER JOIN sys.columns AS c ON c.[object_id] = fkc.[parent_object_id] AND c.[column_id] = fkc.[parent_column_id]
WHERE fk.[parent_object_id] = OBJECT_ID(N'[dbo].[AssetsLog]')
    AND fk.[referenced_object_id] = OBJECT_ID(N'[dbo].[Users]')
    AND c.[name] = N'UserId';

WHILE @name IS NOT NULL
BEGIN
    SET @sql = N'ALTER TABLE [dbo].[AssetsLog] DROP CONSTRAINT ' + QUOTENAME(@name);
    EXEC sp_executesql @sql;

    SET @name = NULL;
    SELECT TOP (1) @name = fk.[name]
    FROM sys.foreign_keys AS fk
    INNER JOIN sys.foreign_key_columns AS fkc ON fkc.[constraint_object_id] = fk.[object_id]
    INNER JOIN sys.columns AS c ON c.[object_id] = fkc.[parent_object_id] AND c.[column_id] = fkc.[parent_column_id]
    WHERE fk.[parent_object_id] = OBJECT_ID(N'[dbo].[AssetsLog]')
        AND fk.[referenced_object_id] = OBJECT_ID(N'[dbo].[Users]')
        AND c.[name] = N'UserId';
END
");
        }

        public override void Down()
        {
            // WITH NOCHECK skips checking existing rows, so ids of users deleted since Up do not
            // block adding the key.
            Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.foreign_keys
               WHERE [parent_object_id] = OBJECT_ID(N'[dbo].[AssetsLog]') AND [referenced_object_id] = OBJECT_ID(N'[dbo].[Users]'))
BEGIN
    ALTER TABLE [dbo].[AssetsLog] WITH NOCHECK
        ADD CONSTRAINT [FK_AssetsLog_Users] FOREIGN KEY ([UserId]) REFERENCES [dbo].[Users] ([UserID]);
END
");
        }
    }
}
