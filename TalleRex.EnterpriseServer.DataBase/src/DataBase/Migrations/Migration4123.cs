/*
 * Prepares the ConnectWise incidents sync for DKIM signature alerts. It adds the task parameter
 * DISABLE_SYNC_DOMAINS_DKIM_SIGNATURE, Boolean with default true at order 14. It also creates the
 * ConnectWiseDomainDkimSignature table, which links an Exchange organization item and a domain to
 * a ticket id and whether that ticket is closed. Each step checks for its own object first, so the
 * script can run again without error.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4123, "#11464. ConnectWise - Domains DKIM signature is not configured.")]
    public class Migration4123 : Migration
    {
        public override void Up()
        {
            // The parameter insert names no columns, so its five values must follow the column
            // order of ScheduleTaskParameters. CreatedDate defaults to the current time. Both
            // foreign keys cascade deletes, so removing a domain or an Exchange organization also
            // removes its rows here.
            this.Execute.Sql(@"-----------------------------------------------------------------------------------
-- ConnectWise Scheduler updates
-----------------------------------------------------------------------------------
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'DISABLE_SYNC_DOMAINS_DKIM_SIGNATURE')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'DISABLE_SYNC_DOMAINS_DKIM_SIGNATURE', 'Boolean', 'true', 14)
END
GO

-----------------------------------------------------------------------------------
-- ConnectWise Email Security Alerts
-----------------------------------------------------------------------------------
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ConnectWiseDomainDkimSignature')
BEGIN
	CREATE TABLE [dbo].[ConnectWiseDomainDkimSignature](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[ItemId] [int] NOT NULL,
		[TicketId] [int] NOT NULL,
		[DomainId] [int] NOT NULL,
		[IsTicketClosed] [bit] NOT NULL,
		[CreatedDate] [datetime] NOT NULL,
	 CONSTRAINT [PK_ConnectWiseDomainDkimSignature] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[ConnectWiseDomainDkimSignature] ADD  CONSTRAINT [DF_ConnectWiseDomainDkimSignature_CreatedDate]  DEFAULT (getdate()) FOR [CreatedDate]

	ALTER TABLE [dbo].[ConnectWiseDomainDkimSignature]  WITH CHECK ADD  CONSTRAINT [FK_ConnectWiseDomainDkimSignature_Domains] FOREIGN KEY([DomainId])
	REFERENCES [dbo].[Domains] ([DomainID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[ConnectWiseDomainDkimSignature] CHECK CONSTRAINT [FK_ConnectWiseDomainDkimSignature_Domains]

	ALTER TABLE [dbo].[ConnectWiseDomainDkimSignature]  WITH CHECK ADD  CONSTRAINT [FK_ConnectWiseDomainDkimSignature_ExchangeOrganizations] FOREIGN KEY([ItemId])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[ConnectWiseDomainDkimSignature] CHECK CONSTRAINT [FK_ConnectWiseDomainDkimSignature_ExchangeOrganizations]
END
GO");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
