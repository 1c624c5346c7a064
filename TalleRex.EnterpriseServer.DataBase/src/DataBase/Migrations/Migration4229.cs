/*
 * Creates the ConnectWiseOrganizationLocation table if it is absent. Each row holds an
 * OrganizationLocationId and a CompanySiteId under an ExchangeOrganizations item, together with a
 * MostRecentUpdateDateUtc time stored as datetime.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4229, "#8851: ConnectWise - Sync Contacts. TwoWay Sync beetween Sites and Locations")]
public class Migration4229 : Migration
{
	public override void Up()
	{
		// ItemId is the only column with a foreign key, and that key cascades, so deleting the
		// ExchangeOrganizations row deletes its location rows. No constraint here checks
		// OrganizationLocationId or CompanySiteId against another table. If the table already
		// exists, the whole block is skipped, including the constraint.
		Execute.Sql(@"IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ConnectWiseOrganizationLocation')
BEGIN
	CREATE TABLE [dbo].[ConnectWiseOrganizationLocation](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[ItemId] [int] NOT NULL,
		[OrganizationLocationId] [int] NOT NULL,
		[CompanySiteId] [int] NOT NULL,
		[MostRecentUpdateDateUtc] [datetime] NOT NULL,
	 CONSTRAINT [PK_ConnectWiseOrganizationLocation] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[ConnectWiseOrganizationLocation]  WITH CHECK ADD  CONSTRAINT [FK_ConnectWiseOrganizationLocation_ExchangeOrganizations] FOREIGN KEY([ItemId])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[ConnectWiseOrganizationLocation] CHECK CONSTRAINT [FK_ConnectWiseOrganizationLocation_ExchangeOrganizations]
END
GO");
	}

	public override void Down()
	{
	}
}
