/*
 * Adds a Boolean DISABLE_SYNC_EMAIL_SECURITY_ALERTS parameter with value 'true' to the
 * SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC scheduled task. It also creates the
 * ConnectWiseEmailSecurityAlert table, which pairs an organization ItemId and a TicketId with an
 * EmailSecurityAlertId string. Each step is guarded by an existence check, so rerunning Up changes
 * nothing.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4094, "#10951: Integration of Email Security Alerts into Existing ConnectWise Ticket")]
public class Migration4094 : Migration
{
    public override void Up()
    {
        // The insert lists no columns, so its five values must follow the column order of
        // ScheduleTaskParameters. Deleting an ExchangeOrganizations row cascades to its alert
        // rows, and CreatedDate falls back to getdate() when an insert omits it. Only Id is
        // unique, so the same alert ID can be stored more than once.
        Execute.Sql(@"-----------------------------------------------------------------------------------
-- ConnectWise Scheduler updates
-----------------------------------------------------------------------------------
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'DISABLE_SYNC_EMAIL_SECURITY_ALERTS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'DISABLE_SYNC_EMAIL_SECURITY_ALERTS', 'Boolean', 'true', 13)
END
GO

-----------------------------------------------------------------------------------
-- ConnectWise Email Security Alerts
-----------------------------------------------------------------------------------
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ConnectWiseEmailSecurityAlert')
BEGIN
	CREATE TABLE [dbo].[ConnectWiseEmailSecurityAlert](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[ItemId] [int] NOT NULL,
	[TicketId] [int] NOT NULL,
	[EmailSecurityAlertId] [nvarchar](128) NOT NULL,
	[CreatedDate] [datetime] NOT NULL,
	 CONSTRAINT [PK_ConnectWiseEmailSecurityAlert] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[ConnectWiseEmailSecurityAlert] ADD  CONSTRAINT [DF_ConnectWiseEmailSecurityAlert_CreatedDate]  DEFAULT (getdate()) FOR [CreatedDate]

	ALTER TABLE [dbo].[ConnectWiseEmailSecurityAlert]  WITH CHECK ADD  CONSTRAINT [FK_ConnectWiseEmailSecurityAlert_ExchangeOrganizations] FOREIGN KEY([ItemId])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[ConnectWiseEmailSecurityAlert] CHECK CONSTRAINT [FK_ConnectWiseEmailSecurityAlert_ExchangeOrganizations]
END
GO");
    }

    public override void Down()
    {
    }
}
