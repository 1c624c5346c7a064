/*
 * For each of eight table and column pairs, Up drops every foreign key from that column to Users,
 * and Down puts one named key back per pair. Up and Down each run one script per pair, built by
 * putting the table and column names from Columns into the SQL text.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Deleting a user must not take the records of who did things with
    /// it. The foreign keys to Users are dropped, the columns keep the same
    /// user id.
    /// </summary>
    [Migration(5037, "#18388: Keep the history of deleted users (drop 8 who-did-it foreign keys to Users)")]
    public class Migration5037 : Migration
    {
        /// <summary>
        /// PendingActiveUserRequests and SkillsetUpdateRequests each appear twice, once per column.
        /// </summary>
        private static readonly (string Table, string Column)[] Columns =
        {
            ("CheckInApprovalRequests", "ApprovedById"),
            ("PasswordsShareHistory", "UserId"),
            ("PendingActiveUserRequests", "SubmittedByUserId"),
            ("PendingActiveUserRequests", "ProcessedByUserId"),
            ("PstEDiscoverySearchRequests", "CreatedBy"),
            ("PtoRequests", "ApprovedBy"),
            ("SkillsetUpdateRequests", "PeerId"),
            ("SkillsetUpdateRequests", "DecidedByPeerId"),
        };

        public override void Up()
        {
            foreach (var (t, c) in Columns)
            {
                // Each pass resets @name, looks for a key on this column, and stops when none is
                // found. A table that does not exist makes OBJECT_ID return NULL, so nothing
                // matches and the loop ends at once.
                Execute.Sql($@"
DECLARE @name sysname;
DECLARE @sql nvarchar(400);

WHILE 1 = 1
BEGIN
    SET @name = NULL;
    SELECT TOP (1) @name = fk.[name]
    FROM sys.foreign_keys AS fk
    INNER JOIN sys.foreign_key_columns AS fkc ON fkc.[constraint_object_id] = fk.[object_id]
    INNER JOIN sys.columns AS c ON c.[object_id] = fkc.[parent_object_id] AND c.[column_id] = fkc.[parent_column_id]
    WHERE fk.[parent_object_id] = OBJECT_ID(N'[dbo].[{t}]')
        AND fk.[referenced_object_id] = OBJECT_ID(N'[dbo].[Users]')
        AND c.[name] = N'{c}';

    IF @name IS NULL BREAK;

    SET @sql = N'ALTER TABLE [dbo].[{t}] DROP CONSTRAINT ' + QUOTENAME(@name);
    EXEC sp_executesql @sql;
END
");
            }
        }

        public override void Down()
        {
            foreach (var (t, c) in Columns)
            {
                // For each pair, the key is added only if the table exists and no key from that
                // column to Users remains. It is named from the pair, for example
                // FK_PtoRequests_ApprovedBy_Users, and NOCHECK leaves existing rows unchecked.
                Execute.Sql($@"
IF OBJECT_ID(N'[dbo].[{t}]') IS NOT NULL
    AND NOT EXISTS (SELECT 1
                    FROM sys.foreign_keys AS fk
                    INNER JOIN sys.foreign_key_columns AS fkc ON fkc.[constraint_object_id] = fk.[object_id]
                    INNER JOIN sys.columns AS c ON c.[object_id] = fkc.[parent_object_id] AND c.[column_id] = fkc.[parent_column_id]
                    WHERE fk.[parent_object_id] = OBJECT_ID(N'[dbo].[{t}]')
                        AND fk.[referenced_object_id] = OBJECT_ID(N'[dbo].[Users]')
                        AND c.[name] = N'{c}')
BEGIN
    ALTER TABLE [dbo].[{t}] WITH NOCHECK
        ADD CONSTRAINT [FK_{t}_{c}_Users] FOREIGN KEY ([{c}]) REFERENCES [dbo].[Users] ([UserID]);
END
");
            }
        }
    }
}
