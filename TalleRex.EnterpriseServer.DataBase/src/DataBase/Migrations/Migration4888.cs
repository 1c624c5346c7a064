/*
 * Creates three tables holding storage snapshots for each connector connection: one row per
 * external user, one row per shared item, and one pooled-capacity row per connection. Each table
 * references ConnectorConnections with cascading delete, so removing a connection removes its
 * snapshots too. Each CREATE is guarded by a check on the table name, so a rerun of Up skips any
 * table that already exists and leaves its columns as they are.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The version number sets this migration's place in FluentMigrator's ordering, and the runner
    /// skips the class once that version is recorded as applied.
    /// </summary>
    [Migration(4888, "#15420: SaaS connector storage — per-user, pooled position, shared drives")]
    public class Migration4888 : Migration
    {
        public override void Up()
        {
            // The unique index on ConnectionId and ExternalUserId allows one user row per
            // connection, so a second insert for the same pair fails instead of duplicating.
            // ConnectorSharedStorage applies the same rule on ExternalId, and
            // ConnectorStoragePosition uses ConnectionId itself as its key. The byte and count
            // columns are nullable, so a snapshot can record a size as unknown instead of zero.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'ConnectorUserStorage')
BEGIN
    CREATE TABLE [dbo].[ConnectorUserStorage](
        [Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
        [ConnectionId] [int] NOT NULL,
        [ExternalUserId] [nvarchar](256) NOT NULL,
        [Email] [nvarchar](320) NOT NULL,
        [TotalBytes] [bigint] NULL,
        [FilesBytes] [bigint] NULL,
        [MailBytes] [bigint] NULL,
        [PhotosBytes] [bigint] NULL,
        [AsOf] [datetime2](7) NOT NULL,
        [CynedexAccountId] [int] NULL,
        [CapturedAt] [datetimeoffset] NOT NULL,
        CONSTRAINT [FK_ConnectorUserStorage_ConnectorConnections] FOREIGN KEY ([ConnectionId])
            REFERENCES [dbo].[ConnectorConnections]([Id]) ON DELETE CASCADE
    )

    CREATE UNIQUE NONCLUSTERED INDEX [ConnectorUserStorage_Connection_User_IX] ON [dbo].[ConnectorUserStorage]
    (
        [ConnectionId] ASC,
        [ExternalUserId] ASC
    )

    CREATE NONCLUSTERED INDEX [ConnectorUserStorage_CynedexAccountId_IX] ON [dbo].[ConnectorUserStorage]
    (
        [CynedexAccountId] ASC
    )
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'ConnectorSharedStorage')
BEGIN
    CREATE TABLE [dbo].[ConnectorSharedStorage](
        [Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
        [ConnectionId] [int] NOT NULL,
        [ExternalId] [nvarchar](256) NOT NULL,
        [Name] [nvarchar](512) NOT NULL,
        [CreatedDate] [datetime2](7) NULL,
        [AdministratorEmails] [nvarchar](2000) NULL,
        [MemberCount] [int] NULL,
        [ActiveMemberCount] [int] NULL,
        [SizeBytes] [bigint] NULL,
        [IsOrphaned] [bit] NOT NULL,
        [CapturedAt] [datetimeoffset] NOT NULL,
        CONSTRAINT [FK_ConnectorSharedStorage_ConnectorConnections] FOREIGN KEY ([ConnectionId])
            REFERENCES [dbo].[ConnectorConnections]([Id]) ON DELETE CASCADE
    )

    CREATE UNIQUE NONCLUSTERED INDEX [ConnectorSharedStorage_Connection_External_IX] ON [dbo].[ConnectorSharedStorage]
    (
        [ConnectionId] ASC,
        [ExternalId] ASC
    )
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'ConnectorStoragePosition')
BEGIN
    CREATE TABLE [dbo].[ConnectorStoragePosition](
        [ConnectionId] [int] NOT NULL PRIMARY KEY,
        [TotalBytes] [bigint] NULL,
        [UsedBytes] [bigint] NULL,
        [UserCount] [int] NULL,
        [AsOf] [datetime2](7) NOT NULL,
        [CapturedAt] [datetimeoffset] NOT NULL,
        CONSTRAINT [FK_ConnectorStoragePosition_ConnectorConnections] FOREIGN KEY ([ConnectionId])
            REFERENCES [dbo].[ConnectorConnections]([Id]) ON DELETE CASCADE
    )
END
GO
");
        }

        /// <summary>
        /// Down makes no changes, so rolling back past this version leaves all three tables and
        /// their rows in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
