/*
 * Adds dbo.DeviceConnectionAlertState, holding per device the time it disconnected and, once an
 * alert is sent, when it went out, and registers an ENABLE_CONNECTION_ALERTS parameter on the
 * SCHEDULE_TASK_AZURE_IOT_MESSAGES task.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4818, "#13529. Device Connection Alerts state table")]
	public class Migration4818 : Migration
	{
		public override void Up()
		{
			// The UNIQUE constraint on DeviceId allows at most one state row per device; the
			// foreign key has no delete action, so a Device row cannot be deleted while its state
			// row exists.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.objects WHERE type = 'U' AND name = 'DeviceConnectionAlertState')
BEGIN
    CREATE TABLE [dbo].[DeviceConnectionAlertState] (
        [Id]             INT      IDENTITY(1,1) NOT NULL,
        [DeviceId]       INT      NOT NULL,
        [DisconnectedAt] DATETIME NOT NULL,
        [AlertSentAt]    DATETIME NULL,
        CONSTRAINT [PK_DeviceConnectionAlertState]            PRIMARY KEY ([Id]),
        CONSTRAINT [UQ_DeviceConnectionAlertState_DeviceId]   UNIQUE      ([DeviceId]),
        CONSTRAINT [FK_DeviceConnectionAlertState_Device]
            FOREIGN KEY ([DeviceId]) REFERENCES [dbo].[Device] ([ID])
    );
END
GO");

			// The parameter is a String defaulting to 'False' at order 2, and the guard skips the
			// insert when that task and parameter pair already exists.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_AZURE_IOT_MESSAGES' AND ParameterID = 'ENABLE_CONNECTION_ALERTS')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_AZURE_IOT_MESSAGES', 'ENABLE_CONNECTION_ALERTS', 'String', 'False', 2);
END
GO");
		}

		public override void Down()
		{
		}
	}
}
