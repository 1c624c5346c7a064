/*
 * Creates the dbo.DeviceAzureAdMigrationLog table. Each row holds an old and new status, a source,
 * an optional description and a date that defaults to insert time, and is tied to a Device row.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4651, "Azure AD Migration status change log table")]
    public class Migration4651 : Migration
    {
        public override void Up()
        {
            // The IF NOT EXISTS guard skips the whole script if the table exists, so the index is
            // created only together with the table.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[DeviceAzureAdMigrationLog]') AND type = N'U')
BEGIN
    CREATE TABLE [dbo].[DeviceAzureAdMigrationLog](
        [Id] INT IDENTITY(1,1) NOT NULL,
        [DeviceId] INT NOT NULL,
        [OldStatus] INT NOT NULL,
        [NewStatus] INT NOT NULL,
        [Source] INT NOT NULL,
        [Description] NVARCHAR(MAX) NULL,
        [Date] DATETIME NOT NULL DEFAULT(GETDATE()),
        CONSTRAINT [PK_DeviceAzureAdMigrationLog] PRIMARY KEY CLUSTERED ([Id] ASC),
        CONSTRAINT [FK_DeviceAzureAdMigrationLog_Device] FOREIGN KEY ([DeviceId]) REFERENCES [dbo].[Device] ([ID])
    )

    CREATE NONCLUSTERED INDEX [IDX_DeviceAzureAdMigrationLog_DeviceId] ON [dbo].[DeviceAzureAdMigrationLog] ([DeviceId] ASC)
END
GO
");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
