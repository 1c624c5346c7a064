/*
 * Stores per-connection access group data for connectors. Two nullable columns on
 * ConnectorConnections hold the group's id and name. Three new tables, each tied to a connection
 * with ON DELETE CASCADE, hold a member snapshot, the last check result and suspend records, so
 * deleting a connection removes all three kinds of rows. Every step first checks whether its
 * column or table exists, so running Up again skips what is already there, and Down changes
 * nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4921, "#16422: Entra ID access group per connector connection — membership snapshot, state, suspend record")]
public class Migration4921 : Migration
{
    public override void Up()
    {
        // ConnectorAccessGroupMembers allows one row per connection and AzureObjectId, and
        // CynedexAccountId has its own index for lookups by account. ConnectorAccessGroupState
        // uses ConnectionId as its primary key, so each connection has at most one state row.
        // ConnectorSuspendedAccessGroups allows one row per connection and AccountId, so a second
        // suspend for the same pair fails on the unique index.
        Execute.Sql(@"
IF COL_LENGTH('dbo.ConnectorConnections', 'EntraAccessGroupId') IS NULL
BEGIN
    ALTER TABLE [dbo].[ConnectorConnections] ADD [EntraAccessGroupId] [nvarchar](64) NULL
END
GO

IF COL_LENGTH('dbo.ConnectorConnections', 'EntraAccessGroupName') IS NULL
BEGIN
    ALTER TABLE [dbo].[ConnectorConnections] ADD [EntraAccessGroupName] [nvarchar](256) NULL
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'ConnectorAccessGroupMembers')
BEGIN
    CREATE TABLE [dbo].[ConnectorAccessGroupMembers](
        [Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
        [ConnectionId] [int] NOT NULL,
        [AzureObjectId] [nvarchar](64) NOT NULL,
        [UserPrincipalName] [nvarchar](320) NULL,
        [CynedexAccountId] [int] NULL,
        [CapturedAt] [datetimeoffset] NOT NULL,
        CONSTRAINT [FK_ConnectorAccessGroupMembers_ConnectorConnections] FOREIGN KEY ([ConnectionId])
            REFERENCES [dbo].[ConnectorConnections]([Id]) ON DELETE CASCADE
    )

    CREATE UNIQUE NONCLUSTERED INDEX [ConnectorAccessGroupMembers_Connection_Object_IX] ON [dbo].[ConnectorAccessGroupMembers]
    (
        [ConnectionId] ASC,
        [AzureObjectId] ASC
    )

    -- The Connectors tab looks up the access groups for this person.
    CREATE NONCLUSTERED INDEX [ConnectorAccessGroupMembers_CynedexAccountId_IX] ON [dbo].[ConnectorAccessGroupMembers]
    (
        [CynedexAccountId] ASC
    )
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'ConnectorAccessGroupState')
BEGIN
    CREATE TABLE [dbo].[ConnectorAccessGroupState](
        [ConnectionId] [int] NOT NULL PRIMARY KEY,
        [GroupId] [nvarchar](64) NOT NULL,
        [Status] [int] NOT NULL,
        [Message] [nvarchar](2000) NULL,
        [CheckedAt] [datetimeoffset] NOT NULL,
        CONSTRAINT [FK_ConnectorAccessGroupState_ConnectorConnections] FOREIGN KEY ([ConnectionId])
            REFERENCES [dbo].[ConnectorConnections]([Id]) ON DELETE CASCADE
    )
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'ConnectorSuspendedAccessGroups')
BEGIN
    CREATE TABLE [dbo].[ConnectorSuspendedAccessGroups](
        [Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
        [ConnectionId] [int] NOT NULL,
        [AccountId] [int] NOT NULL,
        [GroupId] [nvarchar](64) NOT NULL,
        [AzureObjectId] [nvarchar](64) NOT NULL,
        [SuspendedAt] [datetimeoffset] NOT NULL,
        CONSTRAINT [FK_ConnectorSuspendedAccessGroups_ConnectorConnections] FOREIGN KEY ([ConnectionId])
            REFERENCES [dbo].[ConnectorConnections]([Id]) ON DELETE CASCADE
    )

    CREATE UNIQUE NONCLUSTERED INDEX [ConnectorSuspendedAccessGroups_Connection_Account_IX] ON [dbo].[ConnectorSuspendedAccessGroups]
    (
        [ConnectionId] ASC,
        [AccountId] ASC
    )
END
GO
");
    }

    public override void Down()
    {
    }
}
