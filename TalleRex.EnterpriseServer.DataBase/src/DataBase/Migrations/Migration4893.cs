/*
 * Drops the MeetSlaOperationSystemVersions table if it exists; Down recreates its structure
 * without any rows.
 */
using FluentMigrator;
using System;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4893, "#15648: drop MeetSlaOperationSystemVersions, replaced by OperationSystemFamilies")]
    public class Migration4893 : Migration
    {
        public override void Up()
        {
            // The existence guard lets Up run where the table is already gone, and any rows the
            // table held are lost with the drop.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'MeetSlaOperationSystemVersions')
    DROP TABLE [dbo].[MeetSlaOperationSystemVersions];
GO
");
        }

        public override void Down()
        {
            // Down rebuilds only the columns, the key and the cascading foreign key to
            // OperationSystems. No rows come back, so code that reads this table after a rollback
            // finds it empty.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'MeetSlaOperationSystemVersions')
BEGIN
    CREATE TABLE [dbo].[MeetSlaOperationSystemVersions] (
        [Id]                INT IDENTITY  NOT NULL,
        [OperationSystemId] INT           NOT NULL,
        [Version]           NVARCHAR(24)  NOT NULL,
        CONSTRAINT [PK_MeetSlaOperationSystemVersions] PRIMARY KEY ([Id]),
        CONSTRAINT [FK_MeetSlaOperationSystemVersions_OperationSystems] FOREIGN KEY ([OperationSystemId])
            REFERENCES [dbo].[OperationSystems] ([Id]) ON DELETE CASCADE
    );
END
GO
");
        }
    }
}
