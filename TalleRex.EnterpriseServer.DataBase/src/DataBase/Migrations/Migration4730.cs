/*
 * Creates DeviceAppGroups, a named group with a risk level, and DeviceAppGroupMembers, which lists
 * the app names that belong to a group. Up creates each table only when it is absent, and Down
 * drops both in reverse order.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(4730, "Add DeviceAppGroups + DeviceAppGroupMembers for categorizing device apps with risk scoring")]
    public class Migration4730 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // Group names are unique. An app name can appear once per group but in several groups,
            // and the separate AppName index serves lookups by app alone. Deleting a group
            // cascades to its members. RiskLevel defaults to 0 and LastUpdated to the insert time.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceAppGroups')
BEGIN
    CREATE TABLE [dbo].[DeviceAppGroups] (
        [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
        [Name] NVARCHAR(256) NOT NULL,
        [Description] NVARCHAR(1024) NULL,
        [RiskLevel] INT NOT NULL DEFAULT 0,
        [LastUpdated] DATETIMEOFFSET NOT NULL DEFAULT SYSDATETIMEOFFSET()
    );

    CREATE UNIQUE INDEX [UX_DeviceAppGroups_Name] ON [dbo].[DeviceAppGroups]([Name]);
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceAppGroupMembers')
BEGIN
    CREATE TABLE [dbo].[DeviceAppGroupMembers] (
        [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
        [DeviceAppGroupId] INT NOT NULL,
        [AppName] NVARCHAR(512) NOT NULL,
        CONSTRAINT [FK_DeviceAppGroupMembers_DeviceAppGroups]
            FOREIGN KEY ([DeviceAppGroupId]) REFERENCES [dbo].[DeviceAppGroups]([Id]) ON DELETE CASCADE
    );

    CREATE UNIQUE INDEX [UX_DeviceAppGroupMembers_Group_AppName]
        ON [dbo].[DeviceAppGroupMembers]([DeviceAppGroupId], [AppName]);

    CREATE INDEX [IX_DeviceAppGroupMembers_AppName]
        ON [dbo].[DeviceAppGroupMembers]([AppName]);
END
GO
");
        }

        public override void Down()
        {
            // The member table is dropped first because its foreign key references
            // DeviceAppGroups, and the parent cannot be dropped while that reference exists.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceAppGroupMembers')
    DROP TABLE [dbo].[DeviceAppGroupMembers];
GO

IF EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceAppGroups')
    DROP TABLE [dbo].[DeviceAppGroups];
GO
");
        }
    }
}
