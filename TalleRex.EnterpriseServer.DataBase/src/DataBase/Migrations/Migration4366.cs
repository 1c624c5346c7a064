/*
 * Migration 4366 creates the ConnectWiseRiskDetectionTickets table, with an identity key and an
 * ItemId that references ExchangeOrganizations. Deleting an organization deletes its ticket rows
 * through the cascade. The table is created only when information_schema.columns lists no column
 * for that table name, so running the script again changes nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [MigrationAttribute(4366, "#12683. ConnectWiseRiskDetectionTickets table")]
    public class Migration4366 : FluentMigrator.Migration
    {
        public override void Up()
        {
            Execute.Sql(
            @"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ConnectWiseRiskDetectionTickets')
BEGIN

CREATE TABLE [dbo].[ConnectWiseRiskDetectionTickets](
	[Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[ItemId] int NOT NULL,
	[TicketId] int NOT NULL,
	[UserId] nvarchar(36) NOT NULL,
	[CreatedDate] datetimeoffset NOT NULL,
)

ALTER TABLE [dbo].[ConnectWiseRiskDetectionTickets]  WITH CHECK ADD  CONSTRAINT [FK_ConnectWiseRiskDetectionTickets_ExchangeOrganizations] FOREIGN KEY([ItemId])
REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
ON DELETE CASCADE

ALTER TABLE [dbo].[ConnectWiseRiskDetectionTickets] CHECK CONSTRAINT [FK_ConnectWiseRiskDetectionTickets_ExchangeOrganizations]

END
GO
        ");
        }

        public override void Down()
        {
        }
    }
}
