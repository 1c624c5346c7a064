/*
 * Lets user roles exist without an organization, owned by a user and linked to a template, and
 * seeds four such roles. Up first makes OrgItemId nullable, then adds the owner, template and
 * applied-date columns with their indexes, then inserts the roles. Each step checks the catalog or
 * the table first, so a partly applied run can be repeated. Down removes the organization-less
 * rows before restoring NOT NULL, because the column change would fail while any NULL remains.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4925, "#16380: Provider-level User Role templates")]
    public class Migration4925 : Migration
    {
        public override void Up()
        {
            // The OrgItemId index is dropped before the column is altered and created again
            // afterwards, because SQL Server does not alter a column that an index depends on. The
            // new columns are added in their own batches, ahead of the CREATE INDEX statements
            // that use them. Each seeded role belongs to OwnerUserId 1 with a NULL OrgItemId and
            // is matched by name. The flags differ per role: only Executive / VIP sets IsVip, and
            // only Shared / Service Account sets PasswordNeverExpired and SavePassword.
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.columns WHERE object_id = OBJECT_ID(N'dbo.UserRoles') AND name = N'OrgItemId' AND is_nullable = 0)
BEGIN
    IF EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = OBJECT_ID(N'dbo.UserRoles') AND name = N'IX_UserRoles_OrgItemId')
        DROP INDEX [IX_UserRoles_OrgItemId] ON [dbo].[UserRoles];

    ALTER TABLE [dbo].[UserRoles] ALTER COLUMN [OrgItemId] INT NULL;

    CREATE INDEX [IX_UserRoles_OrgItemId] ON [dbo].[UserRoles] ([OrgItemId]);
END
GO

IF COL_LENGTH(N'dbo.UserRoles', N'OwnerUserId') IS NULL
    ALTER TABLE [dbo].[UserRoles] ADD [OwnerUserId] INT NULL;
GO
IF COL_LENGTH(N'dbo.UserRoles', N'TemplateId') IS NULL
    ALTER TABLE [dbo].[UserRoles] ADD [TemplateId] INT NULL;
GO
IF COL_LENGTH(N'dbo.UserRoles', N'TemplateAppliedDate') IS NULL
    ALTER TABLE [dbo].[UserRoles] ADD [TemplateAppliedDate] DATETIME NULL;
GO

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = OBJECT_ID(N'dbo.UserRoles') AND name = N'IX_UserRoles_OwnerUserId')
    CREATE INDEX [IX_UserRoles_OwnerUserId] ON [dbo].[UserRoles] ([OwnerUserId]);
GO
IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = OBJECT_ID(N'dbo.UserRoles') AND name = N'IX_UserRoles_TemplateId')
    CREATE INDEX [IX_UserRoles_TemplateId] ON [dbo].[UserRoles] ([TemplateId]);
GO

IF NOT EXISTS (SELECT 1 FROM dbo.UserRoles WHERE OrgItemId IS NULL AND OwnerUserId = 1 AND Name = N'Standard Office User')
    INSERT INTO dbo.UserRoles (Name, OrgItemId, OwnerUserId, NewAzureAdUser, UserMustChangePassword)
    VALUES (N'Standard Office User', NULL, 1, 1, 1);
GO
IF NOT EXISTS (SELECT 1 FROM dbo.UserRoles WHERE OrgItemId IS NULL AND OwnerUserId = 1 AND Name = N'Field Technician')
    INSERT INTO dbo.UserRoles (Name, OrgItemId, OwnerUserId, NewAzureAdUser, UserMustChangePassword, ExcludeFromMailchimpSyncing)
    VALUES (N'Field Technician', NULL, 1, 1, 1, 1);
GO
IF NOT EXISTS (SELECT 1 FROM dbo.UserRoles WHERE OrgItemId IS NULL AND OwnerUserId = 1 AND Name = N'Executive / VIP')
    INSERT INTO dbo.UserRoles (Name, OrgItemId, OwnerUserId, IsVip, NewAzureAdUser, UserMustChangePassword, ExcludeFromMailchimpSyncing)
    VALUES (N'Executive / VIP', NULL, 1, 1, 1, 1, 1);
GO
IF NOT EXISTS (SELECT 1 FROM dbo.UserRoles WHERE OrgItemId IS NULL AND OwnerUserId = 1 AND Name = N'Shared / Service Account')
    INSERT INTO dbo.UserRoles (Name, OrgItemId, OwnerUserId, NewAzureAdUser, PasswordNeverExpired, SavePassword, ExcludeFromInactivityReport, ExcludeFromMailchimpSyncing)
    VALUES (N'Shared / Service Account', NULL, 1, 1, 1, 1, 1, 1);
GO
");
        }

        public override void Down()
        {
            // The DELETE removes every row with a NULL OrgItemId, not only the four seeded by Up.
            // Indexes on the new columns are dropped before the columns, since SQL Server will not
            // drop a column that an index uses.
            Execute.Sql(@"
DELETE FROM dbo.UserRoles WHERE OrgItemId IS NULL;
GO
IF EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = OBJECT_ID(N'dbo.UserRoles') AND name = N'IX_UserRoles_TemplateId')
    DROP INDEX [IX_UserRoles_TemplateId] ON [dbo].[UserRoles];
IF EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = OBJECT_ID(N'dbo.UserRoles') AND name = N'IX_UserRoles_OwnerUserId')
    DROP INDEX [IX_UserRoles_OwnerUserId] ON [dbo].[UserRoles];
GO
IF COL_LENGTH(N'dbo.UserRoles', N'TemplateAppliedDate') IS NOT NULL
    ALTER TABLE [dbo].[UserRoles] DROP COLUMN [TemplateAppliedDate];
IF COL_LENGTH(N'dbo.UserRoles', N'TemplateId') IS NOT NULL
    ALTER TABLE [dbo].[UserRoles] DROP COLUMN [TemplateId];
IF COL_LENGTH(N'dbo.UserRoles', N'OwnerUserId') IS NOT NULL
    ALTER TABLE [dbo].[UserRoles] DROP COLUMN [OwnerUserId];
GO
IF EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = OBJECT_ID(N'dbo.UserRoles') AND name = N'IX_UserRoles_OrgItemId')
    DROP INDEX [IX_UserRoles_OrgItemId] ON [dbo].[UserRoles];
ALTER TABLE [dbo].[UserRoles] ALTER COLUMN [OrgItemId] INT NOT NULL;
CREATE INDEX [IX_UserRoles_OrgItemId] ON [dbo].[UserRoles] ([OrgItemId]);
GO
");
        }
    }
}
