using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// SaaS Connectors - per-connector settings and suspended-licence record.
    ///
    /// 1) <c>ConnectorConnections.SettingsJson</c> - the admin's saved key/value settings for a
    ///    connector connection, validated on save against the adapter's field catalogue.
    ///
    /// 2) <c>ConnectorUserSettings</c> - per (connection, account) settings, the
    ///    PerUserLicenseSetting capability surface.
    ///
    /// 3) <c>ConnectorSuspendedLicenses</c> - Suspend-and-retain off-boarding keeps the external
    ///    licence assigned, so the sweep only suspends and records it here; a later Remove pass
    ///    (unlicensed suspended account) or a reinstate deletes the row.
    /// </summary>
    [Migration(4874, "SaaS Connectors Phase 8: per-connector settings + suspended-licence record")]
    public class Migration4874 : Migration
    {
        /// <summary>
        /// Each block is guarded by an existence check, so a re-run on a database that already has
        /// the column or tables adds nothing and does not fail.
        /// </summary>
        public override void Up()
        {
            // The unique index on (ConnectionId, AccountId) allows at most one settings row per
            // account per connection, and the one on (ConnectionId, AccountId, Sku) allows one
            // suspended record per licence SKU. Both foreign keys cascade, so deleting a
            // connection removes its user settings and suspended-licence rows with it.
            Execute.Sql(
"\r\nIF NOT EXISTS (SELECT * FROM information_schema.columns\r\n               WHERE TABLE_NAME = 'ConnectorConnections' AND COLUMN_NAME = 'SettingsJson')\r\nBEGIN\r\n    ALTER TABLE [dbo].[ConnectorConnections] ADD [SettingsJson] [nvarchar](MAX) NULL\r\nEND\r\nGO\r\n"

+ "\r\nIF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'ConnectorUserSettings')\r\nBEGIN\r\n    CREATE TABLE [dbo].[ConnectorUserSettings](\r\n        [Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,\r\n        [ConnectionId] [int] NOT NULL,\r\n        [AccountId] [int] NOT NULL,\r\n        [SettingsJson] [nvarchar](MAX) NULL,\r\n        CONSTRAINT [FK_ConnectorUserSettings_ConnectorConnections] FOREIGN KEY ([ConnectionId])\r\n            REFERENCES [dbo].[ConnectorConnections]([Id]) ON DELETE CASCADE\r\n    )\r\n\r\n    CREATE UNIQUE NONCLUSTERED INDEX [ConnectorUserSettings_Connection_Account_IX] ON [dbo].[ConnectorUserSettings]\r\n    (\r\n        [ConnectionId] ASC,\r\n        [AccountId] ASC\r\n    )\r\nEND\r\nGO\r\n"

+ "\r\nIF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'ConnectorSuspendedLicenses')\r\nBEGIN\r\n    CREATE TABLE [dbo].[ConnectorSuspendedLicenses](\r\n        [Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,\r\n        [ConnectionId] [int] NOT NULL,\r\n        [AccountId] [int] NOT NULL,\r\n        [ExternalUserId] [nvarchar](256) NULL,\r\n        [Sku] [nvarchar](256) NOT NULL,\r\n        [SuspendedAt] [datetimeoffset] NOT NULL,\r\n        CONSTRAINT [FK_ConnectorSuspendedLicenses_ConnectorConnections] FOREIGN KEY ([ConnectionId])\r\n            REFERENCES [dbo].[ConnectorConnections]([Id]) ON DELETE CASCADE\r\n    )\r\n\r\n    CREATE UNIQUE NONCLUSTERED INDEX [ConnectorSuspendedLicenses_Connection_Account_Sku_IX] ON [dbo].[ConnectorSuspendedLicenses]\r\n    (\r\n        [ConnectionId] ASC,\r\n        [AccountId] ASC,\r\n        [Sku] ASC\r\n    )\r\n\r\n    CREATE NONCLUSTERED INDEX [ConnectorSuspendedLicenses_AccountId_IX] ON [dbo].[ConnectorSuspendedLicenses]\r\n    (\r\n        [AccountId] ASC\r\n    )\r\nEND\r\nGO\r\n");
        }

        /// <summary>
        /// Down is empty, so rolling back this version leaves the column and both tables in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
