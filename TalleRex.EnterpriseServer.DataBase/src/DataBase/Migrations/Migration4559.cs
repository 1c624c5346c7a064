/*
 * Brings the schema up to date for agentless device profiles in three guarded steps that Up runs
 * in order. It adds a PlatformType column to IntuneDeviceTemplate, then creates a profile table
 * owned by an organization, then a settings table that links each profile to entries in
 * IntuneSettingsCatalog. Each step first checks whether its column or table already exists, so
 * running it again skips work that is already done.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{

    [Migration(4559, "#13352, [Device Settings] Agentless Devices – OS Group Sync and Intune Policy Management")]
    public class Migration4559 : Migration
    {

        public override void Up()
        {
            
        // The two table steps must stay in this order, because the settings table's foreign key
        // references the profile table.
        AddProfileTypeColumn();
        CreateIntuneAgentlessDeviceProfileTable();
        CreateIntuneAgentlessDeviceProfileSettingTable();

        }


    /// <summary>
    /// The existence check matches on table name alone, in any schema. Because of ON DELETE
    /// CASCADE, deleting an ExchangeOrganizations row removes its profiles, and through the next
    /// table's cascade, their settings as well.
    /// </summary>
    private void CreateIntuneAgentlessDeviceProfileTable()
    {
        Execute.Sql(
            @"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'IntuneAgentlessDeviceProfile')
BEGIN
    CREATE TABLE [dbo].[IntuneAgentlessDeviceProfile](
        [Id] INT IDENTITY(1,1) NOT NULL,
        [Name] NVARCHAR(200) NOT NULL,
        [OrgItemId] INT NOT NULL,
        [PlatformType] INT NOT NULL,
        [OwnershipType] INT NOT NULL,
        CONSTRAINT [PK_IntuneAgentlessDeviceProfile] PRIMARY KEY CLUSTERED ([Id] ASC),
        FOREIGN KEY([OrgItemId]) REFERENCES [dbo].[ExchangeOrganizations] ([ItemID]) ON DELETE CASCADE,
    );
END
GO
");
    }

    /// <summary>
    /// The unique constraint allows each catalog setting at most once per profile. A profile's
    /// settings are deleted with the profile, and with the catalog entry they point to.
    /// SettingValue may be NULL.
    /// </summary>
    private void CreateIntuneAgentlessDeviceProfileSettingTable()
    {
        Execute.Sql(
            @"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'IntuneAgentlessDeviceProfileSetting')
BEGIN
    CREATE TABLE [dbo].[IntuneAgentlessDeviceProfileSetting](
        [Id]                    INT IDENTITY(1,1) NOT NULL,
        [DeviceProfileId]      INT NOT NULL,
        [SettingsCatalogId]     INT NOT NULL,
        [SettingValue]          NVARCHAR(MAX) NULL,        
        CONSTRAINT [PK_IntuneAgentlessDeviceProfileSetting] PRIMARY KEY CLUSTERED ([Id] ASC),
        CONSTRAINT [FK_IntuneAgentlessDeviceProfileSetting_IntuneAgentlessDeviceProfile] FOREIGN KEY ([DeviceProfileId]) REFERENCES [dbo].[IntuneAgentlessDeviceProfile]([Id]) ON DELETE CASCADE,
        CONSTRAINT [FK_IntuneAgentlessDeviceProfileSetting_SettingsCatalog] FOREIGN KEY ([SettingsCatalogId]) REFERENCES [dbo].[IntuneSettingsCatalog]([Id]) ON DELETE CASCADE,
        CONSTRAINT [UQ_IntuneAgentlessDeviceProfileSetting_DeviceTemplate_Catalog] UNIQUE ([DeviceProfileId],[SettingsCatalogId])
    );
END
");
    }

    /// <summary>
    /// The column is NOT NULL with a named default of 0, so SQL Server fills every existing
    /// template row with 0 when the column is added.
    /// </summary>
    private void AddProfileTypeColumn()
    {
        Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.columns WHERE Name = N'PlatformType' AND Object_ID = Object_ID(N'dbo.IntuneDeviceTemplate'))
BEGIN
    ALTER TABLE dbo.IntuneDeviceTemplate 
        ADD PlatformType INT NOT NULL CONSTRAINT DF_IntuneDeviceTemplate_PlatformType DEFAULT(0);
END
GO
");
    }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
