/*
 * Keeps one row per request to mail a device's log: Up creates the table with its keys and two
 * indexes, Down drops it. Each step first checks sys.objects for a user table of that name, so
 * running Up on a database that has the table, or Down on one that lacks it, changes nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(5030, "#18311 Add DeviceLogMailRequests table")]
    public class Migration5030 : Migration
    {
        public override void Up()
        {
            // The table and both indexes sit inside one BEGIN...END, so a table that already
            // exists keeps whatever indexes it has. Deleting a Device row cascades to its
            // requests, and a second row with an existing RequestGuid fails the unique index.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[DeviceLogMailRequests]') AND type = N'U')
BEGIN
    CREATE TABLE [dbo].[DeviceLogMailRequests](
        [Id] INT IDENTITY(1,1) NOT NULL,
        -- Sent to the device with the command and back with the zip: which request the zip answers. The address stays here.
        [RequestGuid] UNIQUEIDENTIFIER NOT NULL,
        [DeviceId] INT NOT NULL,
        -- Whose letter it is (template, CSS, secondary address).
        [RequestedByUserId] INT NOT NULL,
        -- Where it goes: the address typed in the dialog, or the requester's own.
        [Email] NVARCHAR(320) NOT NULL,
        [RequestedAtUtc] DATETIME NOT NULL,
        [ExpiresAtUtc] DATETIME NOT NULL,
        -- Set when the letter has been sent; a used request sends nothing more.
        [UsedAtUtc] DATETIME NULL,
        CONSTRAINT [PK_DeviceLogMailRequests] PRIMARY KEY CLUSTERED ([Id] ASC),
        CONSTRAINT [FK_DeviceLogMailRequests_Device] FOREIGN KEY ([DeviceId])
            REFERENCES [dbo].[Device] ([ID]) ON DELETE CASCADE
    )

    -- The open requests of one device.
    CREATE NONCLUSTERED INDEX [IDX_DeviceLogMailRequests_DeviceId_UsedAtUtc_ExpiresAtUtc]
        ON [dbo].[DeviceLogMailRequests] ([DeviceId] ASC, [UsedAtUtc] ASC, [ExpiresAtUtc] ASC)

    CREATE UNIQUE NONCLUSTERED INDEX [IDX_DeviceLogMailRequests_RequestGuid]
        ON [dbo].[DeviceLogMailRequests] ([RequestGuid] ASC)
END
GO
");
        }

        public override void Down()
        {
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[DeviceLogMailRequests]') AND type = N'U')
    DROP TABLE [dbo].[DeviceLogMailRequests]
GO
");
        }
    }
}
