/*
 * Adds an IsTicketClosed bit to the email security alert table when it is missing. The NOT NULL
 * default of 0 fills existing rows with 0, so every current alert starts as not closed.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4477, "#13130. [Policies > ConnectWise Integration Policy] Add Auto-Close Feature to Email Security Alert Ticket Settings")]
    public class Migration4477 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'IsTicketClosed' AND Object_ID = Object_ID(N'dbo.ConnectWiseEmailSecurityAlert'))
BEGIN
	ALTER TABLE [dbo].[ConnectWiseEmailSecurityAlert]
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
