/*
 * Renames the RuleId column of each listed User Role child table, along with its index, its
 * foreign key to UserRoles and a generated primary key. It also renames UserRoles' own generated
 * primary key and default constraints, building the new names from the table and column. A table
 * variable feeds a cursor, and tables that do not exist are skipped. Each rename runs only when an
 * old name is found and the target differs or is free, so the script can be rerun.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4942, "#16732: User Role tables use UserRole names for columns, keys, indexes and constraints")]
    public class Migration4942 : Migration
    {
        public override void Up()
        {
            // The column is renamed first so that step 2 can find the index whose first key column
            // is UserRoleId. @old is reset before each SELECT TOP (1), because an assigning SELECT
            // that finds no row leaves the variable unchanged. A binary collation makes a
            // case-only difference such as ix_… versus IX_… count as different. sp_rename takes
            // schema.table.index for an index but schema.name for a constraint. [_] makes LIKE
            // match a literal underscore. The second batch redeclares its variables because GO
            // ends the first batch's scope.
            Execute.Sql(@"
DECLARE @tables TABLE (TableName sysname NOT NULL);
INSERT INTO @tables (TableName) VALUES
    (N'UserRoleGroups'), (N'UserRoleDLists'), (N'UserRoleMicrosoft365Groups'), (N'UserRoleRdsCollections'),
    (N'UserRoleShareFolders'), (N'UserRoleSharePointPermissions'), (N'UserRoleLicenses'),
    (N'UserRoleIntuneAppsOrgs'), (N'UserRoleFullAccessUsers'), (N'UserRoleSendAsUsers'), (N'UserRoleSendOnBehalfUsers');

DECLARE @t sysname, @old sysname, @new sysname, @qualified nvarchar(400);

DECLARE table_cursor CURSOR LOCAL FAST_FORWARD FOR SELECT TableName FROM @tables;
OPEN table_cursor;
FETCH NEXT FROM table_cursor INTO @t;
WHILE @@FETCH_STATUS = 0
BEGIN
    IF OBJECT_ID(N'dbo.' + @t, N'U') IS NOT NULL
    BEGIN
        -- 1) Column RuleId -> UserRoleId
        IF COL_LENGTH(N'dbo.' + @t, N'RuleId') IS NOT NULL AND COL_LENGTH(N'dbo.' + @t, N'UserRoleId') IS NULL
        BEGIN
            SET @qualified = N'dbo.' + @t + N'.RuleId';
            EXEC sp_rename @qualified, N'UserRoleId', N'COLUMN';
        END

        -- 2) The index on that column
        SET @old = NULL;
        SELECT TOP (1) @old = i.name
        FROM sys.indexes i
        JOIN sys.index_columns ic ON ic.object_id = i.object_id AND ic.index_id = i.index_id AND ic.key_ordinal = 1
        JOIN sys.columns c ON c.object_id = ic.object_id AND c.column_id = ic.column_id
        WHERE i.object_id = OBJECT_ID(N'dbo.' + @t) AND i.is_primary_key = 0 AND c.name = N'UserRoleId';
        SET @new = N'IX_' + @t + N'_UserRoleId';
        IF @old IS NOT NULL AND @old COLLATE Latin1_General_BIN <> @new COLLATE Latin1_General_BIN
        BEGIN
            SET @qualified = N'dbo.' + @t + N'.' + @old;
            EXEC sp_rename @qualified, @new, N'INDEX';
        END

        -- 3) The foreign key to UserRoles
        SET @old = NULL;
        SELECT TOP (1) @old = fk.name
        FROM sys.foreign_keys fk
        WHERE fk.parent_object_id = OBJECT_ID(N'dbo.' + @t) AND fk.referenced_object_id = OBJECT_ID(N'dbo.UserRoles');
        SET @new = N'FK_' + @t + N'_UserRoles';
        IF @old IS NOT NULL AND @old COLLATE Latin1_General_BIN <> @new COLLATE Latin1_General_BIN
        BEGIN
            SET @qualified = N'dbo.' + @old;
            EXEC sp_rename @qualified, @new, N'OBJECT';
        END

        -- 4) The primary key, when it still has the generated name of the old table
        SET @old = NULL;
        SELECT TOP (1) @old = kc.name
        FROM sys.key_constraints kc
        WHERE kc.parent_object_id = OBJECT_ID(N'dbo.' + @t) AND kc.type = N'PK';
        SET @new = N'PK_' + @t;
        IF @old IS NOT NULL AND @old LIKE N'PK[_][_]CreateUs%' AND OBJECT_ID(N'dbo.' + @new) IS NULL
        BEGIN
            SET @qualified = N'dbo.' + @old;
            EXEC sp_rename @qualified, @new, N'OBJECT';
        END
    END
    FETCH NEXT FROM table_cursor INTO @t;
END
CLOSE table_cursor;
DEALLOCATE table_cursor;
GO

DECLARE @old sysname, @new sysname, @qualified nvarchar(400), @column sysname;

-- The UserRoles primary key
SELECT TOP (1) @old = kc.name FROM sys.key_constraints kc
WHERE kc.parent_object_id = OBJECT_ID(N'dbo.UserRoles') AND kc.type = N'PK';
IF @old IS NOT NULL AND @old LIKE N'PK[_][_]CreateUs%' AND OBJECT_ID(N'dbo.PK_UserRoles') IS NULL
BEGIN
    SET @qualified = N'dbo.' + @old;
    EXEC sp_rename @qualified, N'PK_UserRoles', N'OBJECT';
END

-- The default constraints of the UserRoles columns: DF_UserRoles_<Column>
DECLARE default_cursor CURSOR LOCAL FAST_FORWARD FOR
    SELECT d.name, c.name
    FROM sys.default_constraints d
    JOIN sys.columns c ON c.object_id = d.parent_object_id AND c.column_id = d.parent_column_id
    WHERE d.parent_object_id = OBJECT_ID(N'dbo.UserRoles') AND d.name LIKE N'DF[_][_]CreateUse%';
OPEN default_cursor;
FETCH NEXT FROM default_cursor INTO @old, @column;
WHILE @@FETCH_STATUS = 0
BEGIN
    SET @new = N'DF_UserRoles_' + @column;
    IF OBJECT_ID(N'dbo.' + @new) IS NULL
    BEGIN
        SET @qualified = N'dbo.' + @old;
        EXEC sp_rename @qualified, @new, N'OBJECT';
    END
    FETCH NEXT FROM default_cursor INTO @old, @column;
END
CLOSE default_cursor;
DEALLOCATE default_cursor;
GO
");
        }

        public override void Down()
        {
            // Per table, an index named exactly IX_<table>_UserRoleId becomes IX_<table>_RuleId,
            // and UserRoleId becomes RuleId when RuleId is free. Foreign keys, primary keys and
            // default constraints keep their new names.
            Execute.Sql(@"
DECLARE @tables TABLE (TableName sysname NOT NULL);
INSERT INTO @tables (TableName) VALUES
    (N'UserRoleGroups'), (N'UserRoleDLists'), (N'UserRoleMicrosoft365Groups'), (N'UserRoleRdsCollections'),
    (N'UserRoleShareFolders'), (N'UserRoleSharePointPermissions'), (N'UserRoleLicenses'),
    (N'UserRoleIntuneAppsOrgs'), (N'UserRoleFullAccessUsers'), (N'UserRoleSendAsUsers'), (N'UserRoleSendOnBehalfUsers');

DECLARE @t sysname, @old sysname, @new sysname, @qualified nvarchar(400);

DECLARE table_cursor CURSOR LOCAL FAST_FORWARD FOR SELECT TableName FROM @tables;
OPEN table_cursor;
FETCH NEXT FROM table_cursor INTO @t;
WHILE @@FETCH_STATUS = 0
BEGIN
    IF OBJECT_ID(N'dbo.' + @t, N'U') IS NOT NULL
    BEGIN
        SET @old = N'IX_' + @t + N'_UserRoleId';
        SET @new = N'IX_' + @t + N'_RuleId';
        IF EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = OBJECT_ID(N'dbo.' + @t) AND name = @old)
        BEGIN
            SET @qualified = N'dbo.' + @t + N'.' + @old;
            EXEC sp_rename @qualified, @new, N'INDEX';
        END

        IF COL_LENGTH(N'dbo.' + @t, N'UserRoleId') IS NOT NULL AND COL_LENGTH(N'dbo.' + @t, N'RuleId') IS NULL
        BEGIN
            SET @qualified = N'dbo.' + @t + N'.UserRoleId';
            EXEC sp_rename @qualified, N'RuleId', N'COLUMN';
        END
    END
    FETCH NEXT FROM table_cursor INTO @t;
END
CLOSE table_cursor;
DEALLOCATE table_cursor;
GO
");
        }
    }
}
