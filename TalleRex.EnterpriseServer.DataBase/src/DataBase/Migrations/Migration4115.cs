/*
 * Adds a nullable ItemId column to ManageEngineSdpConnectWiseTicket with a cascading foreign key
 * to ExchangeOrganizations.ItemID, so deleting an organization also deletes its ticket rows. The
 * column check stops a rerun from adding the column or the key twice.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4115, "#10907: ConnectWise Integration of Service Desk Plus Cloud and ConnectWise Manage. Part 2.")]
public class Migration4115 : Migration
{
	public override void Up()
	{
		Execute.Sql(@"IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'ItemId' AND Object_ID = Object_ID(N'dbo.ManageEngineSdpConnectWiseTicket'))
BEGIN
	ALTER TABLE [dbo].[ManageEngineSdpConnectWiseTicket]
	ADD ItemId int NULL

	ALTER TABLE [dbo].[ManageEngineSdpConnectWiseTicket]  WITH CHECK ADD  CONSTRAINT [FK_ManageEngineSdpConnectWiseTicket_ExchangeOrganizations] FOREIGN KEY([ItemId])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
	ON DELETE CASCADE
END
GO");
	}

    public override void Down()
    {
    }
}
