/*
 * Reshapes IntuneSettingsCatalog and IntuneSettingsCatalogDependency with guarded ALTER
 * statements, each in its own GO batch. Visibility and Technologies are added as NVARCHAR(50) only
 * when missing. SettingId, BaseUri, OffsetUri and RootDefinitionId are set to NVARCHAR(500) only
 * when present. SettingType and DefaultValue are altered when present and added when missing, so
 * both exist afterwards. The three dependency columns are altered only when present.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    [Migration(4726, "#14277: Add Visibility and Technologies columns to IntuneSettingsCatalog; widen SettingId/BaseUri/OffsetUri/RootDefinitionId/SettingType/DefaultValue to NVARCHAR(500)")]
    public class Migration4726 : Migration
    {
        public override void Up()
        {
            // Every ALTER COLUMN here states NULL, so a column that was NOT NULL becomes nullable.
            // Because each step checks sys.columns first, rerunning Up adds nothing twice and only
            // re-applies the same column types. A missing SettingId, BaseUri, OffsetUri,
            // RootDefinitionId or dependency column is skipped rather than created, unlike
            // SettingType and DefaultValue.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'IntuneSettingsCatalog') AND name = 'Visibility')
BEGIN
    ALTER TABLE [dbo].[IntuneSettingsCatalog] ADD Visibility NVARCHAR(50) NULL;
END
GO

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'IntuneSettingsCatalog') AND name = 'Technologies')
BEGIN
    ALTER TABLE [dbo].[IntuneSettingsCatalog] ADD Technologies NVARCHAR(50) NULL;
END
GO

-- Widen existing columns to NVARCHAR(500)
IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'IntuneSettingsCatalog') AND name = 'SettingId')
BEGIN
    ALTER TABLE [dbo].[IntuneSettingsCatalog] ALTER COLUMN SettingId NVARCHAR(500) NULL;
END
GO

IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'IntuneSettingsCatalog') AND name = 'BaseUri')
BEGIN
    ALTER TABLE [dbo].[IntuneSettingsCatalog] ALTER COLUMN BaseUri NVARCHAR(500) NULL;
END
GO

IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'IntuneSettingsCatalog') AND name = 'OffsetUri')
BEGIN
    ALTER TABLE [dbo].[IntuneSettingsCatalog] ALTER COLUMN OffsetUri NVARCHAR(500) NULL;
END
GO

IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'IntuneSettingsCatalog') AND name = 'RootDefinitionId')
BEGIN
    ALTER TABLE [dbo].[IntuneSettingsCatalog] ALTER COLUMN RootDefinitionId NVARCHAR(500) NULL;
END
GO

IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'IntuneSettingsCatalog') AND name = 'SettingType')
BEGIN
    ALTER TABLE [dbo].[IntuneSettingsCatalog] ALTER COLUMN SettingType NVARCHAR(500) NULL;
END
ELSE
BEGIN
    ALTER TABLE [dbo].[IntuneSettingsCatalog] ADD SettingType NVARCHAR(500) NULL;
END
GO

IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'IntuneSettingsCatalog') AND name = 'DefaultValue')
BEGIN
    ALTER TABLE [dbo].[IntuneSettingsCatalog] ALTER COLUMN DefaultValue NVARCHAR(500) NULL;
END
ELSE
BEGIN
    ALTER TABLE [dbo].[IntuneSettingsCatalog] ADD DefaultValue NVARCHAR(500) NULL;
END
GO

-- IntuneSettingsCatalogDependency: widen DependentOn, ParentSettingId, DependedOnBy to NVARCHAR(500)
IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'IntuneSettingsCatalogDependency') AND name = 'DependentOn')
BEGIN
    ALTER TABLE [dbo].[IntuneSettingsCatalogDependency] ALTER COLUMN DependentOn NVARCHAR(500) NULL;
END
GO

IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'IntuneSettingsCatalogDependency') AND name = 'ParentSettingId')
BEGIN
    ALTER TABLE [dbo].[IntuneSettingsCatalogDependency] ALTER COLUMN ParentSettingId NVARCHAR(500) NULL;
END
GO

IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'IntuneSettingsCatalogDependency') AND name = 'DependedOnBy')
BEGIN
    ALTER TABLE [dbo].[IntuneSettingsCatalogDependency] ALTER COLUMN DependedOnBy NVARCHAR(500) NULL;
END
GO
");
        }

        /// <summary>
        /// Throws NotSupportedException, so a rollback that reaches version 4726 stops here and
        /// leaves the new sizes and added columns in place.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
