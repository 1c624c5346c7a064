/*
 * Adds a nullable Warnings column to UserRoleComplianceStatus and a nullable NVARCHAR(64)
 * TemplateAppliedHash column to UserRoles, each only when missing. Down removes both.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4943, "#16732: User Role compliance warnings and template push baseline columns")]
    public class Migration4943 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF COL_LENGTH(N'dbo.UserRoleComplianceStatus', N'Warnings') IS NULL
    ALTER TABLE [dbo].[UserRoleComplianceStatus] ADD [Warnings] NVARCHAR(MAX) NULL;
GO

IF COL_LENGTH(N'dbo.UserRoles', N'TemplateAppliedHash') IS NULL
    ALTER TABLE [dbo].[UserRoles] ADD [TemplateAppliedHash] NVARCHAR(64) NULL;
GO
");
        }

        public override void Down()
        {
            // The test reads the first two characters after leading spaces, so '[{"text":"x"}]' is
            // cleared while '["x"]' stays. The data step runs before the column drops, and each
            // drop is guarded by COL_LENGTH.
            Execute.Sql(@"
-- The previous application version reads Issues as a JSON array of strings and fails on an array of objects.
-- Rows written in the new format are cleared (the next compliance check rewrites them), old rows stay as they are.
UPDATE [dbo].[UserRoleComplianceStatus] SET [Issues] = NULL
WHERE [Issues] IS NOT NULL AND LEFT(LTRIM([Issues]), 2) = N'[{';
GO

IF COL_LENGTH(N'dbo.UserRoles', N'TemplateAppliedHash') IS NOT NULL
    ALTER TABLE [dbo].[UserRoles] DROP COLUMN [TemplateAppliedHash];
GO

IF COL_LENGTH(N'dbo.UserRoleComplianceStatus', N'Warnings') IS NOT NULL
    ALTER TABLE [dbo].[UserRoleComplianceStatus] DROP COLUMN [Warnings];
GO
");
        }
    }
}
