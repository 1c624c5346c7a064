/*
 * Adds a filtered unique index on DeviceDiagnosisTickets.DeviceId over rows where IsTicketClosed =
 * 0. A device may keep any number of closed tickets, but inserting or reopening a second open one
 * fails.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4951, "#16864 One open device diagnosis ticket per device")]
	public class Migration4951 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = N'UQ_DeviceDiagnosisTickets_OpenPerDevice' AND object_id = OBJECT_ID(N'[dbo].[DeviceDiagnosisTickets]'))
BEGIN
    CREATE UNIQUE NONCLUSTERED INDEX [UQ_DeviceDiagnosisTickets_OpenPerDevice]
        ON [dbo].[DeviceDiagnosisTickets] ([DeviceId] ASC)
        WHERE [IsTicketClosed] = 0
END
GO
");
		}

		public override void Down() => throw new NotImplementedException();
	}
}
