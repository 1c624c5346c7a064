/*
 * Registers a scheduled sync task with its notification-address parameter and creates the
 * ManageEngineSdpConnectWiseTicket table. Each step sits behind an existence check, so running Up
 * again adds nothing twice. The task row is inserted in an earlier batch than its parameter row.
 * Down always throws NotSupportedException, so this version cannot be rolled back.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4035, "#10907: ConnectWise Integration of Service Desk Plus Cloud and ConnectWise Manage")]
    public class Migration4035 : Migration
    {
        public override void Up()
        {
            // Both INSERT statements give no column list, so their values must follow each table's
            // column order. The new table is keyed on an identity Id. RequestId is bigint while
            // TicketId is int, and all three date columns are NOT NULL, so every insert must
            // supply them.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM ScheduleTasks WHERE TaskId='SCHEDULE_TASK_SERVICE_DESK_CONNECT_WISE_SYNC')
BEGIN
	INSERT INTO ScheduleTasks
	VALUES('SCHEDULE_TASK_SERVICE_DESK_CONNECT_WISE_SYNC', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.ServiceDeskConnectWiseSyncTask, TalleRex.EnterpriseServer.Code', 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_SERVICE_DESK_CONNECT_WISE_SYNC' AND ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_SERVICE_DESK_CONNECT_WISE_SYNC', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 1)
END

-----------------------------------------------------------------------------------
-- Manage Engine Sdp Connect Wise Ticket: table and stored procedures
-----------------------------------------------------------------------------------
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ManageEngineSdpConnectWiseTicket')
BEGIN
	CREATE TABLE [dbo].[ManageEngineSdpConnectWiseTicket](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[RequestId] [bigint] NOT NULL,
	[TicketId] [int] NOT NULL,
	[MostRecentUpdateDateUtc] [datetime] NOT NULL,
	[CreatedDate] [datetime] NOT NULL,
	[UpdatedDate] [datetime] NOT NULL,
	 CONSTRAINT [PK_ManageEngineSdpConnectWiseTicket] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]
END
GO");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
