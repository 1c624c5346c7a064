/*
 * Creates the SaaS connector schema: connections per organization, the license SKUs each
 * connection reports, per-user license assignments, one sync status row per connection, and a
 * per-account settings table. It also registers the connector sync task type with RoleID 3 and no
 * parameters. Each table and the task row are created only when absent, and Down cannot revert
 * them.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// DoNotSuspendThirdPartyLicenses, IsEnabled, SecretExists and the connection timestamps are
    /// NOT NULL with no default, so every insert must supply them.
    /// </summary>
    [Migration(4854, "SaaS Connectors: connections, license inventory, assignments, sync state")]
    public class Migration4854 : Migration
    {
        /// <summary>
        /// Tables are checked only by TABLE_NAME, in any schema. Each table's indexes sit inside
        /// its IF block, so an existing table that lacks an index does not get it.
        /// ConnectorConnections comes first because the three child tables reference it. OrgItemId
        /// is only indexed and has no foreign key. SecretExists is a flag; no column holds a
        /// secret. In ConnectorLicenses, Total may be NULL but Assigned may not, and
        /// UnitCostMonthly is decimal(18,2) with a currency code of at most 8 characters.
        /// </summary>
        public override void Up()
        {
            // Deleting a connection cascades to its licenses, user licenses and sync state. The
            // unique indexes allow one row per SKU per connection and one row per user and SKU per
            // connection. ConnectorSyncState uses ConnectionId as its primary key, so each
            // connection has at most one sync state row. CynedexAccountId is nullable and carries no
            // foreign key. ExchangeAccountConnectorSettings holds one row per account and is
            // removed when the account is removed.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'ConnectorConnections')
BEGIN
    CREATE TABLE [dbo].[ConnectorConnections](
        [Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
        [OrgItemId] [int] NOT NULL,
        [ConnectorKey] [nvarchar](64) NOT NULL,
        [DisplayName] [nvarchar](256) NOT NULL,
        [ExternalOrgId] [nvarchar](256) NULL,
        [IsEnabled] [bit] NOT NULL,
        [SecretExists] [bit] NOT NULL,
        [CreatedAt] [datetimeoffset] NOT NULL,
        [UpdatedAt] [datetimeoffset] NOT NULL
    )

    CREATE NONCLUSTERED INDEX [ConnectorConnections_OrgItemId_IX] ON [dbo].[ConnectorConnections]
    (
        [OrgItemId] ASC
    )
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'ConnectorLicenses')
BEGIN
    CREATE TABLE [dbo].[ConnectorLicenses](
        [Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
        [ConnectionId] [int] NOT NULL,
        [Sku] [nvarchar](256) NOT NULL,
        [Name] [nvarchar](256) NOT NULL,
        [Total] [int] NULL,
        [Assigned] [int] NOT NULL,
        [UnitCostMonthly] [decimal](18, 2) NULL,
        [Currency] [nvarchar](8) NOT NULL,
        [CapturedAt] [datetimeoffset] NOT NULL,
        CONSTRAINT [FK_ConnectorLicenses_ConnectorConnections] FOREIGN KEY ([ConnectionId])
            REFERENCES [dbo].[ConnectorConnections]([Id]) ON DELETE CASCADE
    )

    CREATE UNIQUE NONCLUSTERED INDEX [ConnectorLicenses_Connection_Sku_IX] ON [dbo].[ConnectorLicenses]
    (
        [ConnectionId] ASC,
        [Sku] ASC
    )
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'ConnectorUserLicenses')
BEGIN
    CREATE TABLE [dbo].[ConnectorUserLicenses](
        [Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
        [ConnectionId] [int] NOT NULL,
        [ExternalUserId] [nvarchar](256) NOT NULL,
        [Email] [nvarchar](320) NOT NULL,
        [FirstName] [nvarchar](128) NULL,
        [LastName] [nvarchar](128) NULL,
        [Sku] [nvarchar](256) NOT NULL,
        [AssignedDate] [datetime] NULL,
        [LastActivityDate] [datetime] NULL,
        [Status] [nvarchar](64) NULL,
        [CynedexAccountId] [int] NULL,
        CONSTRAINT [FK_ConnectorUserLicenses_ConnectorConnections] FOREIGN KEY ([ConnectionId])
            REFERENCES [dbo].[ConnectorConnections]([Id]) ON DELETE CASCADE
    )

    CREATE UNIQUE NONCLUSTERED INDEX [ConnectorUserLicenses_Connection_User_Sku_IX] ON [dbo].[ConnectorUserLicenses]
    (
        [ConnectionId] ASC,
        [ExternalUserId] ASC,
        [Sku] ASC
    )

    CREATE NONCLUSTERED INDEX [ConnectorUserLicenses_CynedexAccountId_IX] ON [dbo].[ConnectorUserLicenses]
    (
        [CynedexAccountId] ASC
    )
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'ConnectorSyncState')
BEGIN
    CREATE TABLE [dbo].[ConnectorSyncState](
        [ConnectionId] [int] NOT NULL PRIMARY KEY,
        [LastSyncAt] [datetimeoffset] NULL,
        [Status] [nvarchar](32) NOT NULL,
        [ErrorMessage] [nvarchar](2000) NULL,
        [UpdatedAt] [datetimeoffset] NOT NULL,
        CONSTRAINT [FK_ConnectorSyncState_ConnectorConnections] FOREIGN KEY ([ConnectionId])
            REFERENCES [dbo].[ConnectorConnections]([Id]) ON DELETE CASCADE
    )
END
GO

IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_CONNECTOR_SYNC')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES ('SCHEDULE_TASK_CONNECTOR_SYNC', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.ConnectorSyncTask, TalleRex.EnterpriseServer.Code', 3);
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'ExchangeAccountConnectorSettings')
BEGIN
    CREATE TABLE [dbo].[ExchangeAccountConnectorSettings](
        [AccountID] [int] NOT NULL PRIMARY KEY,
        [DoNotSuspendThirdPartyLicenses] [bit] NOT NULL,
        CONSTRAINT [FK_ExchangeAccountConnectorSettings_ExchangeAccounts] FOREIGN KEY ([AccountID])
            REFERENCES [dbo].[ExchangeAccounts]([AccountID]) ON DELETE CASCADE
    )
END
GO
");
        }

        /// <summary>
        /// Rolling back below this version fails, and the connector tables, their data and the sync
        /// task stay in place.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
