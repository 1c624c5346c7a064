/*
 * Extends the SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC task with three Boolean switches, each
 * defaulting to 'true', at parameter orders 5, 6 and 7. It also creates three tables, each pairing
 * an Exchange organization item and a ConnectWise ticket ID with a risky user, a risky sign-in or
 * an expiring Apple certificate. Every insert and every CREATE TABLE is wrapped in an existence
 * check, and each table's constraints are added inside the same guard. As a result, rerunning the
 * script neither duplicates parameters nor fails on existing tables.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3328, "#9491. ConnectWise - Sync more elements")]
    public class Migration3328 : Migration
    {
        /// <summary>
        /// Up sends the whole script in one Execute.Sql call. The GO lines split it into batches,
        /// so each guarded insert or table with its constraints is handled as a separate batch.
        /// </summary>
        public override void Up()
        {
            // The parameter inserts name no columns, so their five values fill the table's columns
            // in declared order. In each table, Id is a clustered identity key and CreatedDate
            // defaults to getdate(), which is server local time. Each foreign key to
            // ExchangeOrganizations.ItemID is added WITH CHECK, enabled, and set ON DELETE
            // CASCADE, so deleting an organization removes its rows. RiskyUserId is a GUID, while
            // the sign-in and certificate IDs are strings of up to 128 characters. Only the
            // certificate table has IsTicketClosed, which has no default, so inserts must supply
            // it.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'DISABLE_SYNC_RISKY_USERS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'DISABLE_SYNC_RISKY_USERS', 'Boolean', 'true', 5)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'DISABLE_SYNC_RISKY_SIGNINS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'DISABLE_SYNC_RISKY_SIGNINS', 'Boolean', 'true', 6)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'DISABLE_SYNC_EXPIRING_APPLE_CERTIFICATES')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'DISABLE_SYNC_EXPIRING_APPLE_CERTIFICATES', 'Boolean', 'true', 7)
END
GO

-----------------------------------------------------------------------------------
-- Risky Users tables and stored procedures
-----------------------------------------------------------------------------------
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ConnectWiseRiskyUser')
BEGIN
	CREATE TABLE [dbo].[ConnectWiseRiskyUser](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[ItemId] [int] NOT NULL,
		[TicketId] [int] NOT NULL,
		[RiskyUserId] [uniqueidentifier] NOT NULL,
		[CreatedDate] [datetime] NOT NULL,
	 CONSTRAINT [PK_ConnectWiseRiskyUser] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[ConnectWiseRiskyUser] ADD  CONSTRAINT [DF_ConnectWiseRiskyUser_CreatedDate]  DEFAULT (getdate()) FOR [CreatedDate]

	ALTER TABLE [dbo].[ConnectWiseRiskyUser]  WITH CHECK ADD  CONSTRAINT [FK_ConnectWiseRiskyUser_ExchangeOrganizations] FOREIGN KEY([ItemId])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[ConnectWiseRiskyUser] CHECK CONSTRAINT [FK_ConnectWiseRiskyUser_ExchangeOrganizations]
END
GO

-----------------------------------------------------------------------------------
-- Risky SignIns tables and stored procedures
-----------------------------------------------------------------------------------

IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ConnectWiseRiskySignIn')
BEGIN
	CREATE TABLE [dbo].[ConnectWiseRiskySignIn](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[ItemId] [int] NOT NULL,
		[TicketId] [int] NOT NULL,
		[RiskySignInId] [nvarchar](128) NOT NULL,
		[CreatedDate] [datetime] NOT NULL,
	 CONSTRAINT [PK_ConnectWiseRiskySignIn] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[ConnectWiseRiskySignIn] ADD  CONSTRAINT [DF_ConnectWiseRiskySignIn_CreatedDate]  DEFAULT (getdate()) FOR [CreatedDate]

	ALTER TABLE [dbo].[ConnectWiseRiskySignIn]  WITH CHECK ADD  CONSTRAINT [FK_ConnectWiseRiskySignIn_ExchangeOrganizations] FOREIGN KEY([ItemId])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[ConnectWiseRiskySignIn] CHECK CONSTRAINT [FK_ConnectWiseRiskySignIn_ExchangeOrganizations]
END
GO

-----------------------------------------------------------------------------------
-- Expiring apple certificate tables and stored procedures
-----------------------------------------------------------------------------------

IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ConnectWiseExpiringAppleCertificate')
BEGIN
	CREATE TABLE [dbo].[ConnectWiseExpiringAppleCertificate](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[ItemId] [int] NOT NULL,
		[TicketId] [int] NOT NULL,
		[ExpiringAppleCertificateId] [nvarchar](128) NOT NULL,
		[IsTicketClosed] [bit] NOT NULL,
		[CreatedDate] [datetime] NOT NULL,
	 CONSTRAINT [PK_ConnectWiseExpiringAppleCertificate] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[ConnectWiseExpiringAppleCertificate] ADD  CONSTRAINT [DF_ConnectWiseExpiringAppleCertificate_CreatedDate]  DEFAULT (getdate()) FOR [CreatedDate]

	ALTER TABLE [dbo].[ConnectWiseExpiringAppleCertificate]  WITH CHECK ADD  CONSTRAINT [FK_ConnectWiseExpiringAppleCertificate_ExchangeOrganizations] FOREIGN KEY([ItemId])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[ConnectWiseExpiringAppleCertificate] CHECK CONSTRAINT [FK_ConnectWiseExpiringAppleCertificate_ExchangeOrganizations]
END
GO");
        }

        public override void Down()
        {
        }
    }
}
