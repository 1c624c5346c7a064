/*
 * Creates the ConnectWiseOversizedMailbox table if it is absent. Each row ties a TicketId and an
 * ExchangeAccountId to an ExchangeOrganizations item and records a creation time, an optional
 * ResolvedDate and an IsTicketClosed flag.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4231, "#11698: Mailboxes Space Report - ConnectWise Integration. Step 4. Add CW ticket information into Mailboxes Space Report")]
public class Migration4231 : Migration
{
	public override void Up()
	{
		// Only ItemId gets a foreign key, and it cascades on delete from ExchangeOrganizations.
		// ExchangeAccountId and TicketId are plain ints that nothing here checks. ItemId and
		// ExchangeAccountId are created NOT NULL, and migration 4235 later makes both nullable.
		Execute.Sql(@"IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ConnectWiseOversizedMailbox')
BEGIN
    CREATE TABLE [dbo].[ConnectWiseOversizedMailbox](
        [Id] [int] IDENTITY(1,1) NOT NULL,
        [ItemId] [int] NOT NULL,
        [TicketId] [int] NOT NULL,
        [ExchangeAccountId] [int] NOT NULL,
        [CreatedDate] [datetime] NOT NULL,
        [ResolvedDate] [datetime] NULL,
        [IsTicketClosed] [bit] NOT NULL,
     CONSTRAINT [PK_ConnectWiseOversizedMailbox] PRIMARY KEY CLUSTERED 
    (
        [Id] ASC
    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
    ) ON [PRIMARY]

    ALTER TABLE [dbo].[ConnectWiseOversizedMailbox]  WITH CHECK ADD  CONSTRAINT [FK_ConnectWiseOversizedMailbox_ExchangeOrganizations] FOREIGN KEY([ItemId])
    REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
    ON DELETE CASCADE

    ALTER TABLE [dbo].[ConnectWiseOversizedMailbox] CHECK CONSTRAINT [FK_ConnectWiseOversizedMailbox_ExchangeOrganizations]
END
GO");
	}

	public override void Down()
	{
	}
}
