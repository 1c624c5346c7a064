/*
 * Adds the IsTicketClosed BIT NOT NULL column to ManageEngineSdpConnectWiseTicket only when
 * sys.columns shows it missing. Existing rows receive the default 0, and Down is empty.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4243, "#10907: ConnectWise Integration of Service Desk Plus Cloud and ConnectWise Manage. Part 4.")]
    public class Migration4243 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'IsTicketClosed' AND Object_ID = Object_ID(N'dbo.ManageEngineSdpConnectWiseTicket'))
BEGIN
	ALTER TABLE [dbo].[ManageEngineSdpConnectWiseTicket]
	ADD IsTicketClosed BIT NOT NULL DEFAULT (0)
END
GO
");
        }
        public override void Down()
        {
        }
    }
}
