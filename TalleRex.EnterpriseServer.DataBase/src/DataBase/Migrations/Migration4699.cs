/*
 * Creates the ConnectWiseExpiringAppleVppToken table when it is absent and registers a
 * DISABLE_SYNC_EXPIRING_APPLE_VPP_TOKENS parameter for the ConnectWise incidents sync task. The
 * whole script is one escaped string whose GO separators split it into batches, and Down is empty.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4699, "#13772. [ConnectWise] Expiring Apple VPP Tokens - ConnectWise Auto-Ticket Support")]
public class Migration4699 : Migration
{
    public override void Up()
    {
        // CreatedDate defaults to getdate(). The foreign key cascades deletes, so removing an
        // ExchangeOrganizations row also removes its rows here. The parameter INSERT has no column
        // list, so its five values must follow the table's column order: TaskID, ParameterID,
        // DataTypeID, DefaultValue, ParameterOrder, as Migration4695 lists them. It stores the
        // default 'true' at order 24.
        Execute.Sql("IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ConnectWiseExpiringAppleVppToken')\r\nBEGIN\r\n\tCREATE TABLE [dbo].[ConnectWiseExpiringAppleVppToken](\r\n\t\t[Id] [int] IDENTITY(1,1) NOT NULL,\r\n\t\t[ItemId] [int] NOT NULL,\r\n\t\t[TicketId] [int] NOT NULL,\r\n\t\t[AppleVppTokenId] [nvarchar](128) NOT NULL,\r\n\t\t[IsTicketClosed] [bit] NOT NULL,\r\n\t\t[CreatedDate] [datetime] NOT NULL,\r\n\t CONSTRAINT [PK_ConnectWiseExpiringAppleVppToken] PRIMARY KEY CLUSTERED \r\n\t(\r\n\t\t[Id] ASC\r\n\t)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]\r\n\t) ON [PRIMARY]\r\n\r\n\tALTER TABLE [dbo].[ConnectWiseExpiringAppleVppToken] ADD  CONSTRAINT [DF_ConnectWiseExpiringAppleVppToken_CreatedDate]  DEFAULT (getdate()) FOR [CreatedDate]\r\n\r\n\tALTER TABLE [dbo].[ConnectWiseExpiringAppleVppToken]  WITH CHECK ADD  CONSTRAINT [FK_ConnectWiseExpiringAppleVppToken_ExchangeOrganizations] FOREIGN KEY([ItemId])\r\n\tREFERENCES [dbo].[ExchangeOrganizations] ([ItemID])\r\n\tON DELETE CASCADE\r\n\r\n\tALTER TABLE [dbo].[ConnectWiseExpiringAppleVppToken] CHECK CONSTRAINT [FK_ConnectWiseExpiringAppleVppToken_ExchangeOrganizations]\r\nEND\r\nGO\r\n\r\nIF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'DISABLE_SYNC_EXPIRING_APPLE_VPP_TOKENS')\r\nBEGIN\r\n\tINSERT INTO [dbo].[ScheduleTaskParameters]\r\n\tVALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'DISABLE_SYNC_EXPIRING_APPLE_VPP_TOKENS', 'Boolean', 'true', 24)\r\nEND\r\nGO");
    }

    public override void Down()
    {

    }
}
