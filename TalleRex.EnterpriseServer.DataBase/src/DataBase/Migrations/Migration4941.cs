/*
 * Normalizes User Role names and ownership, then enforces them in the schema. Names are trimmed,
 * blank ones replaced and duplicates renamed per organization and per owner. Then two filtered
 * unique indexes and a check constraint requiring exactly one of OrgItemId and OwnerUserId are
 * added. Each cleanup step precedes the rule it serves, since a unique index or a checked
 * constraint cannot be created while offending rows remain. Catalog lookups let a rerun skip
 * existing objects.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4941, "#16729: User Role names trimmed and unique, one owner kind per User Role")]
    public class Migration4941 : Migration
    {
        public override void Up()
        {
            // DATALENGTH is compared instead of LEN because LEN ignores trailing spaces, so 'Sales
            // ' would look unchanged. Trimming runs first because it can create duplicates such as
            // 'Sales' and ' Sales'. ROW_NUMBER keeps the lowest Id as it is. For example, Ids 5, 9
            // and 12 named 'Sales' become 'Sales', 'Sales (2)' and 'Sales (3)'. If 'Sales (2)'
            // already existed, the next pass renames the higher Id to 'Sales (2) (2)'. LEFT(…,
            // 240) bounds the name before the suffix, and @pass caps each loop at 20. WITH NOCHECK
            // is used only when rows with both owner columns null exist.
            Execute.Sql(@"
-- Trim names (leading and trailing spaces); a name made only of spaces gets a generated one.
UPDATE [dbo].[UserRoles]
SET [Name] = LTRIM(RTRIM([Name]))
WHERE DATALENGTH([Name]) <> DATALENGTH(LTRIM(RTRIM([Name])));

UPDATE [dbo].[UserRoles]
SET [Name] = N'User Role ' + CAST([Id] AS NVARCHAR(20))
WHERE LEN([Name]) = 0;
GO

-- Organization User Roles: rename the newer of two same-named rows. A renamed row can collide with an
-- existing name, so repeat until no duplicate is left (each pass appends one more suffix to the rows that
-- still collide).
DECLARE @pass INT = 0;
WHILE @pass < 20 AND EXISTS (
    SELECT 1 FROM [dbo].[UserRoles] WHERE [OrgItemId] IS NOT NULL GROUP BY [OrgItemId], [Name] HAVING COUNT(*) > 1)
BEGIN
    ;WITH Numbered AS (
        SELECT [Id], ROW_NUMBER() OVER (PARTITION BY [OrgItemId], [Name] ORDER BY [Id]) AS [RowNumber]
        FROM [dbo].[UserRoles]
        WHERE [OrgItemId] IS NOT NULL
    )
    UPDATE r
    SET r.[Name] = LEFT(r.[Name], 240) + N' (' + CAST(n.[RowNumber] AS NVARCHAR(10)) + N')'
    FROM [dbo].[UserRoles] r
    JOIN Numbered n ON n.[Id] = r.[Id]
    WHERE n.[RowNumber] > 1;

    SET @pass = @pass + 1;
END
GO

-- Provider templates: the same for one template name per owner.
DECLARE @pass INT = 0;
WHILE @pass < 20 AND EXISTS (
    SELECT 1 FROM [dbo].[UserRoles] WHERE [OrgItemId] IS NULL AND [OwnerUserId] IS NOT NULL GROUP BY [OwnerUserId], [Name] HAVING COUNT(*) > 1)
BEGIN
    ;WITH Numbered AS (
        SELECT [Id], ROW_NUMBER() OVER (PARTITION BY [OwnerUserId], [Name] ORDER BY [Id]) AS [RowNumber]
        FROM [dbo].[UserRoles]
        WHERE [OrgItemId] IS NULL AND [OwnerUserId] IS NOT NULL
    )
    UPDATE r
    SET r.[Name] = LEFT(r.[Name], 240) + N' (' + CAST(n.[RowNumber] AS NVARCHAR(10)) + N')'
    FROM [dbo].[UserRoles] r
    JOIN Numbered n ON n.[Id] = r.[Id]
    WHERE n.[RowNumber] > 1;

    SET @pass = @pass + 1;
END
GO

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'UX_UserRoles_OrgItemId_Name' AND object_id = OBJECT_ID(N'dbo.UserRoles'))
    CREATE UNIQUE INDEX [UX_UserRoles_OrgItemId_Name]
        ON [dbo].[UserRoles] ([OrgItemId], [Name])
        WHERE [OrgItemId] IS NOT NULL;
GO

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'UX_UserRoles_OwnerUserId_Name' AND object_id = OBJECT_ID(N'dbo.UserRoles'))
    CREATE UNIQUE INDEX [UX_UserRoles_OwnerUserId_Name]
        ON [dbo].[UserRoles] ([OwnerUserId], [Name])
        WHERE [OrgItemId] IS NULL AND [OwnerUserId] IS NOT NULL;
GO

-- An organization User Role with a stray owner: the organization wins.
UPDATE [dbo].[UserRoles] SET [OwnerUserId] = NULL
WHERE [OrgItemId] IS NOT NULL AND [OwnerUserId] IS NOT NULL;
GO

IF NOT EXISTS (SELECT 1 FROM sys.check_constraints WHERE name = N'CK_UserRoles_OrgItemId_Or_OwnerUserId' AND parent_object_id = OBJECT_ID(N'dbo.UserRoles'))
BEGIN
    IF EXISTS (SELECT 1 FROM [dbo].[UserRoles] WHERE [OrgItemId] IS NULL AND [OwnerUserId] IS NULL)
        ALTER TABLE [dbo].[UserRoles] WITH NOCHECK
            ADD CONSTRAINT [CK_UserRoles_OrgItemId_Or_OwnerUserId]
            CHECK (([OrgItemId] IS NOT NULL AND [OwnerUserId] IS NULL) OR ([OrgItemId] IS NULL AND [OwnerUserId] IS NOT NULL));
    ELSE
        ALTER TABLE [dbo].[UserRoles] WITH CHECK
            ADD CONSTRAINT [CK_UserRoles_OrgItemId_Or_OwnerUserId]
            CHECK (([OrgItemId] IS NOT NULL AND [OwnerUserId] IS NULL) OR ([OrgItemId] IS NULL AND [OwnerUserId] IS NOT NULL));
END
GO
");
        }

        public override void Down()
        {
            // Drops the constraint and then both indexes, each only if the catalog still lists it.
            // The trimmed names, renamed duplicates and cleared owners stay as Up left them.
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.check_constraints WHERE name = N'CK_UserRoles_OrgItemId_Or_OwnerUserId' AND parent_object_id = OBJECT_ID(N'dbo.UserRoles'))
    ALTER TABLE [dbo].[UserRoles] DROP CONSTRAINT [CK_UserRoles_OrgItemId_Or_OwnerUserId];
GO

IF EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'UX_UserRoles_OwnerUserId_Name' AND object_id = OBJECT_ID(N'dbo.UserRoles'))
    DROP INDEX [UX_UserRoles_OwnerUserId_Name] ON [dbo].[UserRoles];
GO

IF EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'UX_UserRoles_OrgItemId_Name' AND object_id = OBJECT_ID(N'dbo.UserRoles'))
    DROP INDEX [UX_UserRoles_OrgItemId_Name] ON [dbo].[UserRoles];
GO
");
        }
    }
}
