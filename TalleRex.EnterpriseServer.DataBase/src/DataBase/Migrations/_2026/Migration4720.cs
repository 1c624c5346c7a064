/*
 * Creates the DeviceDexEvents table, one row per event reported for a Device, together with its
 * indexes. Everything sits inside one existence check, so nothing is created when a table of that
 * name already exists in any schema. Deleting a Device row removes its events through the
 * cascading foreign key.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    [Migration(4720, "#14251 Create DeviceDexEvents table for negative employee experience tracking")]
    public class Migration4720 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // The filtered unique index rejects a second row with the same DeviceId, Channel and
            // RecordId, so reporting one log record twice fails. Rows where RecordId or Channel is
            // NULL are left out of that index and never clash. The second index keeps each
            // device's rows ordered by OccurredAt, newest first.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceDexEvents')
BEGIN
    CREATE TABLE [dbo].[DeviceDexEvents]
    (
        [Id]              INT IDENTITY(1,1) NOT NULL,
        [DeviceId]        INT NOT NULL,
        [EventType]       INT NOT NULL,
        [Severity]        INT NOT NULL,
        [Source]          NVARCHAR(255) NOT NULL,
        [EventId]         INT NULL,
        [RecordId]        BIGINT NULL,
        [Channel]         NVARCHAR(255) NULL,
        [Summary]         NVARCHAR(MAX) NOT NULL,
        [Details]         NVARCHAR(MAX) NULL,
        [OccurredAt]      DATETIME NOT NULL,
        [ReportedAt]      DATETIME NOT NULL,
        [ApplicationName] NVARCHAR(255) NULL,

        CONSTRAINT [PK_DeviceDexEvents] PRIMARY KEY CLUSTERED ([Id]),
        CONSTRAINT [FK_DeviceDexEvents_Device] FOREIGN KEY ([DeviceId])
            REFERENCES [dbo].[Device]([ID]) ON DELETE CASCADE
    )

    CREATE NONCLUSTERED INDEX [IX_DeviceDexEvents_DeviceId] ON [dbo].[DeviceDexEvents] ([DeviceId])
    CREATE NONCLUSTERED INDEX [IX_DeviceDexEvents_DeviceId_OccurredAt] ON [dbo].[DeviceDexEvents] ([DeviceId], [OccurredAt] DESC)
    CREATE UNIQUE NONCLUSTERED INDEX [UX_DeviceDexEvents_DeviceId_Channel_RecordId]
        ON [dbo].[DeviceDexEvents] ([DeviceId], [Channel], [RecordId])
        WHERE [RecordId] IS NOT NULL AND [Channel] IS NOT NULL
END
GO
");
        }

        /// <summary>
        /// Throws NotSupportedException, so the table is not dropped on rollback.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
