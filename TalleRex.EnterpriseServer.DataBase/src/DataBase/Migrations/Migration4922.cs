/*
 * Renames the twelve CreateUserRule tables to UserRole names, then renames the indexes and foreign
 * keys whose names still carry the old prefix; Down reverses each step. Both directions work from
 * one @renames table of old and new names, walked by local fast-forward cursors, and each rename
 * goes through sp_rename. Order matters: the index step finds its tables by their new names, so Up
 * renames tables first and Down renames them last. A table rename is skipped when the source is
 * missing or the target already exists, so a rerun leaves finished tables alone.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4922, "#15525: Rename Active User Creation Rules tables to User Roles")]
public class Migration4922 : Migration
{
    public override void Up()
    {
        // Index names are looked up only on the renamed tables, with primary keys excluded.
        // Foreign keys are matched by the FK_CreateUserRule prefix across the whole database, and
        // [_] makes LIKE match a literal underscore. The nested REPLACE runs the longest pattern
        // first: IX_CreateUserRulesIntuneAppsOrgs_X becomes IX_UserRoleIntuneAppsOrgs_X, while
        // replacing CreateUserRule first would give IX_UserRolesIntuneAppsOrgs_X.
        // IX_CreateUserRuleGroups_Y falls through to the last REPLACE and becomes
        // IX_UserRoleGroups_Y. Index renames take the table.index form with type INDEX, and
        // foreign keys take schema.name with type OBJECT.
        Execute.Sql(
            """
            DECLARE @renames TABLE (OldName sysname NOT NULL, NewName sysname NOT NULL);
            INSERT INTO @renames (OldName, NewName) VALUES
                (N'CreateUserRules', N'UserRoles'),
                (N'CreateUserRuleGroups', N'UserRoleGroups'),
                (N'CreateUserRuleDLists', N'UserRoleDLists'),
                (N'CreateUserRuleMicrosoft365Groups', N'UserRoleMicrosoft365Groups'),
                (N'CreateUserRuleRdsCollections', N'UserRoleRdsCollections'),
                (N'CreateUserRuleShareFolders', N'UserRoleShareFolders'),
                (N'CreateUserRuleSharePointPermissions', N'UserRoleSharePointPermissions'),
                (N'CreateUserRuleLicenses', N'UserRoleLicenses'),
                (N'CreateUserRulesIntuneAppsOrgs', N'UserRoleIntuneAppsOrgs'),
                (N'CreateUserRuleFullAccessUsers', N'UserRoleFullAccessUsers'),
                (N'CreateUserRuleSendAsUsers', N'UserRoleSendAsUsers'),
                (N'CreateUserRuleSendOnBehalfUsers', N'UserRoleSendOnBehalfUsers');

            DECLARE @oldName sysname, @newName sysname, @qualified nvarchar(400);

            -- 1) Tables
            DECLARE table_cursor CURSOR LOCAL FAST_FORWARD FOR SELECT OldName, NewName FROM @renames;
            OPEN table_cursor;
            FETCH NEXT FROM table_cursor INTO @oldName, @newName;
            WHILE @@FETCH_STATUS = 0
            BEGIN
                IF OBJECT_ID(N'dbo.' + @oldName, N'U') IS NOT NULL AND OBJECT_ID(N'dbo.' + @newName, N'U') IS NULL
                BEGIN
                    SET @qualified = N'dbo.' + @oldName;
                    EXEC sp_rename @qualified, @newName;
                END
                FETCH NEXT FROM table_cursor INTO @oldName, @newName;
            END
            CLOSE table_cursor;
            DEALLOCATE table_cursor;

            -- 2) Indexes on the renamed tables whose names still carry the old table names
            DECLARE index_cursor CURSOR LOCAL FAST_FORWARD FOR
                SELECT N'dbo.' + t.name + N'.' + i.name, i.name
                FROM sys.indexes i
                JOIN sys.tables t ON t.object_id = i.object_id
                JOIN @renames r ON r.NewName = t.name
                WHERE i.name LIKE N'%CreateUserRule%' AND i.is_primary_key = 0;
            OPEN index_cursor;
            FETCH NEXT FROM index_cursor INTO @qualified, @oldName;
            WHILE @@FETCH_STATUS = 0
            BEGIN
                SET @newName = REPLACE(REPLACE(REPLACE(@oldName,
                    N'CreateUserRulesIntuneAppsOrgs', N'UserRoleIntuneAppsOrgs'),
                    N'CreateUserRules', N'UserRoles'),
                    N'CreateUserRule', N'UserRole');
                EXEC sp_rename @qualified, @newName, N'INDEX';
                FETCH NEXT FROM index_cursor INTO @qualified, @oldName;
            END
            CLOSE index_cursor;
            DEALLOCATE index_cursor;

            -- 3) Foreign keys
            DECLARE fk_cursor CURSOR LOCAL FAST_FORWARD FOR
                SELECT N'dbo.' + fk.name, fk.name
                FROM sys.foreign_keys fk
                WHERE fk.name LIKE N'FK[_]CreateUserRule%';
            OPEN fk_cursor;
            FETCH NEXT FROM fk_cursor INTO @qualified, @oldName;
            WHILE @@FETCH_STATUS = 0
            BEGIN
                SET @newName = REPLACE(REPLACE(REPLACE(@oldName,
                    N'CreateUserRulesIntuneAppsOrgs', N'UserRoleIntuneAppsOrgs'),
                    N'CreateUserRules', N'UserRoles'),
                    N'CreateUserRule', N'UserRole');
                EXEC sp_rename @qualified, @newName, N'OBJECT';
                FETCH NEXT FROM fk_cursor INTO @qualified, @oldName;
            END
            CLOSE fk_cursor;
            DEALLOCATE fk_cursor;
            """);
    }

    /// <summary>
    /// Down undoes Up in reverse order, foreign keys, then indexes, then tables, so the foreign key
    /// and index queries can still find the tables under their UserRole names.
    /// </summary>
    public override void Down()
    {
        // Foreign keys are limited to those whose parent table is one of the renamed tables, so an
        // FK_UserRole name on any other table, such as those created for UserRoleAssignments,
        // keeps its name. Indexes are matched only when the name starts with IX_UserRole. The
        // reverse REPLACE also runs the longest pattern first, turning UserRoleIntuneAppsOrgs back
        // into CreateUserRulesIntuneAppsOrgs before UserRoles and UserRole are handled. A table
        // goes back only when the new name exists and the old one does not.
        Execute.Sql(
            """
            DECLARE @renames TABLE (OldName sysname NOT NULL, NewName sysname NOT NULL);
            INSERT INTO @renames (OldName, NewName) VALUES
                (N'CreateUserRules', N'UserRoles'),
                (N'CreateUserRuleGroups', N'UserRoleGroups'),
                (N'CreateUserRuleDLists', N'UserRoleDLists'),
                (N'CreateUserRuleMicrosoft365Groups', N'UserRoleMicrosoft365Groups'),
                (N'CreateUserRuleRdsCollections', N'UserRoleRdsCollections'),
                (N'CreateUserRuleShareFolders', N'UserRoleShareFolders'),
                (N'CreateUserRuleSharePointPermissions', N'UserRoleSharePointPermissions'),
                (N'CreateUserRuleLicenses', N'UserRoleLicenses'),
                (N'CreateUserRulesIntuneAppsOrgs', N'UserRoleIntuneAppsOrgs'),
                (N'CreateUserRuleFullAccessUsers', N'UserRoleFullAccessUsers'),
                (N'CreateUserRuleSendAsUsers', N'UserRoleSendAsUsers'),
                (N'CreateUserRuleSendOnBehalfUsers', N'UserRoleSendOnBehalfUsers');

            DECLARE @oldName sysname, @newName sysname, @qualified nvarchar(400);

            DECLARE fk_cursor CURSOR LOCAL FAST_FORWARD FOR
                SELECT N'dbo.' + fk.name, fk.name
                FROM sys.foreign_keys fk
                WHERE fk.name LIKE N'FK[_]UserRole%'
                  AND fk.parent_object_id IN (SELECT OBJECT_ID(N'dbo.' + NewName) FROM @renames);
            OPEN fk_cursor;
            FETCH NEXT FROM fk_cursor INTO @qualified, @oldName;
            WHILE @@FETCH_STATUS = 0
            BEGIN
                SET @newName = REPLACE(REPLACE(REPLACE(@oldName,
                    N'UserRoleIntuneAppsOrgs', N'CreateUserRulesIntuneAppsOrgs'),
                    N'UserRoles', N'CreateUserRules'),
                    N'UserRole', N'CreateUserRule');
                EXEC sp_rename @qualified, @newName, N'OBJECT';
                FETCH NEXT FROM fk_cursor INTO @qualified, @oldName;
            END
            CLOSE fk_cursor;
            DEALLOCATE fk_cursor;

            DECLARE index_cursor CURSOR LOCAL FAST_FORWARD FOR
                SELECT N'dbo.' + t.name + N'.' + i.name, i.name
                FROM sys.indexes i
                JOIN sys.tables t ON t.object_id = i.object_id
                JOIN @renames r ON r.NewName = t.name
                WHERE i.name LIKE N'IX[_]UserRole%';
            OPEN index_cursor;
            FETCH NEXT FROM index_cursor INTO @qualified, @oldName;
            WHILE @@FETCH_STATUS = 0
            BEGIN
                SET @newName = REPLACE(REPLACE(REPLACE(@oldName,
                    N'UserRoleIntuneAppsOrgs', N'CreateUserRulesIntuneAppsOrgs'),
                    N'UserRoles', N'CreateUserRules'),
                    N'UserRole', N'CreateUserRule');
                EXEC sp_rename @qualified, @newName, N'INDEX';
                FETCH NEXT FROM index_cursor INTO @qualified, @oldName;
            END
            CLOSE index_cursor;
            DEALLOCATE index_cursor;

            DECLARE table_cursor CURSOR LOCAL FAST_FORWARD FOR SELECT OldName, NewName FROM @renames;
            OPEN table_cursor;
            FETCH NEXT FROM table_cursor INTO @oldName, @newName;
            WHILE @@FETCH_STATUS = 0
            BEGIN
                IF OBJECT_ID(N'dbo.' + @newName, N'U') IS NOT NULL AND OBJECT_ID(N'dbo.' + @oldName, N'U') IS NULL
                BEGIN
                    SET @qualified = N'dbo.' + @newName;
                    EXEC sp_rename @qualified, @oldName;
                END
                FETCH NEXT FROM table_cursor INTO @oldName, @newName;
            END
            CLOSE table_cursor;
            DEALLOCATE table_cursor;
            """);
    }
}
