/*
 * Adds a table that records ConnectWise tickets opened for missing O365 users. It also adds a
 * Boolean parameter, defaulting to 'false', to the task
 * SCHEDULE_TASK_MISSING_O365USER_NOTIFICATION. Both steps check for the existing object first, so
 * a rerun adds nothing twice.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4741, "#14320: [ConnectWise] Add ticket creation to Missing O365 Users Report")]
    public class Migration4741 : Migration
    {
        public override void Up()
        {
            // Each ticket row belongs to an ExchangeOrganizations row through ItemId and is
            // deleted along with it. CreatedDate defaults to getdate(), which is the server's
            // local time. The CHECK CONSTRAINT statement keeps the foreign key enforced. The index
            // orders rows by organization, then user, then closed flag, so a search by
            // organization and user, with or without the flag, can seek.
            Execute.Sql(@"IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ConnectWiseMissingO365UserTicket')
BEGIN
	CREATE TABLE [dbo].[ConnectWiseMissingO365UserTicket](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[ItemId] [int] NOT NULL,
		[TicketId] [int] NOT NULL,
		[AzureObjectId] [nvarchar](64) NOT NULL,
		[UserPrincipalName] [nvarchar](256) NOT NULL,
		[CreatedDate] [datetime] NOT NULL,
		[ResolvedDate] [datetime] NULL,
		[IsTicketClosed] [bit] NOT NULL,
	 CONSTRAINT [PK_ConnectWiseMissingO365UserTicket] PRIMARY KEY CLUSTERED
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[ConnectWiseMissingO365UserTicket] ADD CONSTRAINT [DF_ConnectWiseMissingO365UserTicket_CreatedDate] DEFAULT (getdate()) FOR [CreatedDate]

	ALTER TABLE [dbo].[ConnectWiseMissingO365UserTicket] WITH CHECK ADD CONSTRAINT [FK_ConnectWiseMissingO365UserTicket_ExchangeOrganizations] FOREIGN KEY([ItemId])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[ConnectWiseMissingO365UserTicket] CHECK CONSTRAINT [FK_ConnectWiseMissingO365UserTicket_ExchangeOrganizations]

	CREATE NONCLUSTERED INDEX [IX_ConnectWiseMissingO365UserTicket_ItemId_AzureObjectId] ON [dbo].[ConnectWiseMissingO365UserTicket]
	(
		[ItemId] ASC,
		[AzureObjectId] ASC,
		[IsTicketClosed] ASC
	) ON [PRIMARY]
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_MISSING_O365USER_NOTIFICATION' AND ParameterID = 'ENABLE_CREATING_CONNECTWISE_TICKETS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_MISSING_O365USER_NOTIFICATION', 'ENABLE_CREATING_CONNECTWISE_TICKETS', 'Boolean', 'false', 7)
END
GO");
        }

        public override void Down()
        {
        }
    }
}
