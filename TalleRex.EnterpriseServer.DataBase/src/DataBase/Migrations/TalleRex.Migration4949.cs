/*
 * Creates the DeviceDiagnosisTickets table, keyed by TicketId. It records a device's ticket, its
 * first and last analysis ids, the closed state, status checks and attached document ids.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4949, "#16864 Add DeviceDiagnosisTickets")]
	public class Migration4949 : Migration
	{
		public override void Up()
		{
			// TicketId has no IDENTITY, so every insert must supply the id, and the primary key
			// rejects a repeated one. IsTicketClosed defaults to 0, so a row inserted without it
			// counts as open. The (DeviceId, IsTicketClosed) index does not limit how many open
			// tickets a device has; Migration4951 adds that unique rule.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[DeviceDiagnosisTickets]') AND type = N'U')
BEGIN
    CREATE TABLE [dbo].[DeviceDiagnosisTickets]
    (
        [TicketId] INT NOT NULL,
        [DeviceId] INT NOT NULL,
        [OrgItemId] INT NULL,
        [Summary] NVARCHAR(200) NULL,
        [FirstAnalysisId] INT NOT NULL,
        [LastAnalysisId] INT NOT NULL,
        [CreatedUtc] DATETIME NOT NULL,
        [LastAppendedUtc] DATETIME NULL,
        [IsTicketClosed] BIT NOT NULL CONSTRAINT [DF_DeviceDiagnosisTickets_IsTicketClosed] DEFAULT(0),
        [ClosedUtc] DATETIME NULL,
        [LastStatusName] NVARCHAR(100) NULL,
        [LastStatusCheckedUtc] DATETIME NULL,
        [ReportDocumentId] INT NULL,
        [BundleDocumentId] INT NULL,
        [AttachmentOutcome] NVARCHAR(400) NULL,
        CONSTRAINT [PK_DeviceDiagnosisTickets] PRIMARY KEY CLUSTERED ([TicketId] ASC)
    )

    -- The one-open-ticket lookup, and the device Tickets tab.
    CREATE NONCLUSTERED INDEX [IDX_DeviceDiagnosisTickets_DeviceId_IsTicketClosed]
        ON [dbo].[DeviceDiagnosisTickets] ([DeviceId] ASC, [IsTicketClosed] ASC)
END
GO
");
		}

		public override void Down() => throw new NotImplementedException();
	}
}
