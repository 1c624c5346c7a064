/*
 * Creates two tables for Intune device templates. IntuneDeviceTemplate holds a required name of up
 * to 200 characters. IntuneDeviceTemplateSetting stores one optional value for each pairing of a
 * template and a settings catalog entry. Each CREATE is skipped when a table of that name already
 * exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4527, "[Device Settings] Add Intune Policies Tab with Settings Catalog Support in Device Templates")]
    public class Migration4527 : Migration
    {
        public override void Up()
        {
            // The template table is created first because the setting table's foreign key
            // references it. IntuneSettingsCatalog must already exist for the second foreign key
            // to be created.
            CreateIntuneDeviceTemplateTable();
            CreateIntuneDeviceTemplateSettingTable();
        }

        private void CreateIntuneDeviceTemplateSettingTable()
        {
            // The unique pair (DeviceTemplateId, SettingsCatalogId) allows at most one row for
            // each template and catalog entry. Both keys cascade, so deleting a template or a
            // catalog entry also deletes its setting rows.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'IntuneDeviceTemplateSetting')
BEGIN
    CREATE TABLE [dbo].[IntuneDeviceTemplateSetting](
        [Id]                    INT IDENTITY(1,1) NOT NULL,
        [DeviceTemplateId]      INT NOT NULL,
        [SettingsCatalogId]     INT NOT NULL,
        [SettingValue]          NVARCHAR(MAX) NULL,        
        CONSTRAINT [PK_IntuneDeviceTemplateSetting] PRIMARY KEY CLUSTERED ([Id] ASC),
        CONSTRAINT [FK_IntuneDeviceTemplateSetting_DeviceTemplate] FOREIGN KEY ([DeviceTemplateId]) REFERENCES [dbo].[IntuneDeviceTemplate]([Id]) ON DELETE CASCADE,
        CONSTRAINT [FK_IntuneDeviceTemplateSetting_SettingsCatalog] FOREIGN KEY ([SettingsCatalogId]) REFERENCES [dbo].[IntuneSettingsCatalog]([Id]) ON DELETE CASCADE,
        CONSTRAINT [UQ_IntuneDeviceTemplateSetting_DeviceTemplate_Catalog] UNIQUE ([DeviceTemplateId],[SettingsCatalogId])
    );
END
");
        }

        private void CreateIntuneDeviceTemplateTable()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'IntuneDeviceTemplate')
BEGIN
    CREATE TABLE [dbo].[IntuneDeviceTemplate](
        [Id]   INT IDENTITY(1,1) NOT NULL,
        [Name] NVARCHAR(200) NOT NULL,
        CONSTRAINT [PK_IntuneDeviceTemplate] PRIMARY KEY CLUSTERED ([Id] ASC)
    );
END
GO
");
        }

        public override void Down()
        {
        }
    }

    
}
