/*
 * Adds a warning counter to role compliance status and limits each template to at most one linked
 * copy per organization. Up and Down check the catalog before acting, so a rerun skips steps
 * already done.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4926, "#15524: User Roles unverified-settings count and one template copy per organization")]
    public class Migration4926 : Migration
    {
        public override void Up()
        {
            // Adding WarningCount as NOT NULL with a default fills existing rows with 0.
            // Duplicates are ranked by Id descending. For org 5 and template 3 with rows 10, 14
            // and 21, row 21 keeps its TemplateId, while rows 10 and 14 have TemplateId and
            // TemplateAppliedDate cleared before the unique index is built. The filter lets any
            // number of rows with a NULL in either column coexist.
            Execute.Sql(@"
IF COL_LENGTH(N'dbo.UserRoleComplianceStatus', N'WarningCount') IS NULL
BEGIN
    ALTER TABLE [dbo].[UserRoleComplianceStatus]
        ADD [WarningCount] INT NOT NULL
            CONSTRAINT [DF_UserRoleComplianceStatus_WarningCount] DEFAULT (0);
END
GO

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'UX_UserRoles_OrgItemId_TemplateId' AND object_id = OBJECT_ID(N'dbo.UserRoles'))
BEGIN
    -- Keep the newest copy if concurrent pushes already created duplicates; older ones lose the link only.
    ;WITH Copies AS (
        SELECT [Id], ROW_NUMBER() OVER (PARTITION BY [OrgItemId], [TemplateId] ORDER BY [Id] DESC) AS [RowNumber]
        FROM [dbo].[UserRoles]
        WHERE [OrgItemId] IS NOT NULL AND [TemplateId] IS NOT NULL
    )
    UPDATE [dbo].[UserRoles] SET [TemplateId] = NULL, [TemplateAppliedDate] = NULL
    WHERE [Id] IN (SELECT [Id] FROM Copies WHERE [RowNumber] > 1);

    CREATE UNIQUE INDEX [UX_UserRoles_OrgItemId_TemplateId]
        ON [dbo].[UserRoles] ([OrgItemId], [TemplateId])
        WHERE [OrgItemId] IS NOT NULL AND [TemplateId] IS NOT NULL;
END
GO
");
        }

        public override void Down()
        {
            // The default constraint is dropped before the column, because SQL Server refuses to
            // drop a column still bound to one.
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'UX_UserRoles_OrgItemId_TemplateId' AND object_id = OBJECT_ID(N'dbo.UserRoles'))
    DROP INDEX [UX_UserRoles_OrgItemId_TemplateId] ON [dbo].[UserRoles];
GO

IF COL_LENGTH(N'dbo.UserRoleComplianceStatus', N'WarningCount') IS NOT NULL
BEGIN
    ALTER TABLE [dbo].[UserRoleComplianceStatus] DROP CONSTRAINT [DF_UserRoleComplianceStatus_WarningCount];
    ALTER TABLE [dbo].[UserRoleComplianceStatus] DROP COLUMN [WarningCount];
END
GO
");
        }
    }
}
