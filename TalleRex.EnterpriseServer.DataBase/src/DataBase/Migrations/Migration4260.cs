/*
 * Creates, only if it is missing, a table of notes tied to a ticket-mapping row. Each row pairs an
 * int TicketNoteId with a bigint RequestNoteId and also holds a UTC last-update time and a flag
 * for notes that come from time entries. The INFORMATION_SCHEMA check means a rerun leaves an
 * existing table as it is.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4260, "#10907: ConnectWise Integration of Service Desk Plus Cloud and ConnectWise Manage. Part 5 (Notes).")]
    public class Migration4260 : Migration
    {
        public override void Up()
        {
            // The foreign key is added WITH CHECK and ON DELETE CASCADE. Every note row must
            // therefore point at an existing parent ticket row, and it is removed when that parent
            // row is deleted.
            Execute.Sql(
                @"IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ManageEngineSdpConnectWiseTicketNote')
BEGIN
	CREATE TABLE [dbo].[ManageEngineSdpConnectWiseTicketNote](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[ManageEngineSdpConnectWiseTicketId] [int] NOT NULL,
		[TicketNoteId] [int] NOT NULL,
		[RequestNoteId] [bigint] NOT NULL,
		[MostRecentUpdateDateUtc] [datetime] NOT NULL,
		[IsTimeEntryNote] [bit] NOT NULL,
		 CONSTRAINT [PK_ManageEngineSdpConnectWiseTicketNote] PRIMARY KEY CLUSTERED 
		(
			[Id] ASC
		)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
		) ON [PRIMARY]

	ALTER TABLE [dbo].[ManageEngineSdpConnectWiseTicketNote]  WITH CHECK ADD  CONSTRAINT [FK_ManageEngineSdpConnectWiseTicketNote_ManageEngineSdpConnectWiseTicket] FOREIGN KEY([ManageEngineSdpConnectWiseTicketId])
	REFERENCES [dbo].[ManageEngineSdpConnectWiseTicket] ([Id])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[ManageEngineSdpConnectWiseTicketNote] CHECK CONSTRAINT [FK_ManageEngineSdpConnectWiseTicketNote_ManageEngineSdpConnectWiseTicket]
END
GO");
        }

        public override void Down()
        {
        }
    }
}
