/*
 * Creates a ConnectWiseGlobalAdminWithoutMfa table holding an ItemId, TicketId, UserId, closed
 * flag and creation time per row. It also adds a DISABLE_SYNC_GLOBAL_ADMINS_WITHOUT_MFA Boolean
 * parameter to the ConnectWise incidents sync task, and both steps are skipped when already
 * present.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4797, "#10070. [ConnectWise] Sync Global Admins without MFA - ConnectWise Auto-Ticket Support")]
    public class Migration4797 : Migration
    {
        public override void Up()
        {
            // CreatedDate defaults to getdate(), and the cascading foreign key deletes these rows
            // when their ExchangeOrganizations row is deleted. The parameter insert has no column
            // list, so its five values must follow the table's column order; the default is 'true'
            // and the order 25.
            Execute.Sql(@"IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ConnectWiseGlobalAdminWithoutMfa')
BEGIN
	CREATE TABLE [dbo].[ConnectWiseGlobalAdminWithoutMfa](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[ItemId] [int] NOT NULL,
		[TicketId] [int] NOT NULL,
		[UserId] [nvarchar](128) NOT NULL,
		[IsTicketClosed] [bit] NOT NULL,
		[CreatedDate] [datetime] NOT NULL,
	 CONSTRAINT [PK_ConnectWiseGlobalAdminWithoutMfa] PRIMARY KEY CLUSTERED
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[ConnectWiseGlobalAdminWithoutMfa] ADD  CONSTRAINT [DF_ConnectWiseGlobalAdminWithoutMfa_CreatedDate]  DEFAULT (getdate()) FOR [CreatedDate]

	ALTER TABLE [dbo].[ConnectWiseGlobalAdminWithoutMfa]  WITH CHECK ADD  CONSTRAINT [FK_ConnectWiseGlobalAdminWithoutMfa_ExchangeOrganizations] FOREIGN KEY([ItemId])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[ConnectWiseGlobalAdminWithoutMfa] CHECK CONSTRAINT [FK_ConnectWiseGlobalAdminWithoutMfa_ExchangeOrganizations]
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'DISABLE_SYNC_GLOBAL_ADMINS_WITHOUT_MFA')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'DISABLE_SYNC_GLOBAL_ADMINS_WITHOUT_MFA', 'Boolean', 'true', 25)
END
GO");
        }

        /// <summary>
        /// Down does nothing, so rollback keeps the table and the parameter.
        /// </summary>
        public override void Down()
        {
        }
    }
}
