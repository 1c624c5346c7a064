/*
 * Adds a scheduled task definition, its view control and one string parameter, skipping each
 * insert when a matching row already exists. It then drops and recreates a procedure that lists,
 * for one ItemId, each device local group together with the SID and name of every member user.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3121, "#3240. Devices Report - Add new report to download list of local users.")]
	public class Migration3121 : Migration
	{
		public override void Up()
		{
			// These INSERTs give no column lists, so their values must follow each table's column
			// order. CREATE PROCEDURE has to start its own batch, which is why a GO precedes it.
			// The ANSI_NULLS and QUOTED_IDENTIFIER settings in force at creation are saved with
			// the procedure. The inner joins leave out groups that have no members, and DISTINCT
			// collapses repeated rows.
			Execute.Sql(@"IF NOT EXISTS (SELECT * FROM ScheduleTasks WHERE TaskId='SCHEDULE_TASK_DEVICES_LOCAL_USERS_REPORT')
BEGIN
	INSERT INTO ScheduleTasks
	VALUES('SCHEDULE_TASK_DEVICES_LOCAL_USERS_REPORT', 'TalleRex.EnterpriseServer.DevicesLocalUsersReportTask, TalleRex.EnterpriseServer.Code', 1)
END
GO

IF NOT EXISTS (SELECT * FROM ScheduleTaskViewConfiguration WHERE TaskId='SCHEDULE_TASK_DEVICES_LOCAL_USERS_REPORT')
BEGIN
	INSERT INTO ScheduleTaskViewConfiguration
	VALUES('SCHEDULE_TASK_DEVICES_LOCAL_USERS_REPORT', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/DevicesLocalUsersReportTaskView.ascx')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_DEVICES_LOCAL_USERS_REPORT' AND ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_DEVICES_LOCAL_USERS_REPORT', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 1)
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDeviceLocalGroupsForUserByItemId')
DROP PROCEDURE [dbo].[GetDeviceLocalGroupsForUserByItemId]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetDeviceLocalGroupsForUserByItemId]
(
	@ItemId int
)
AS
BEGIN
	SELECT DISTINCT g.[Id]
		  ,g.[DeviceId]
		  ,g.[Name]
		  ,g.[Caption]
		  ,g.[Description]
		  ,g.[Domain]
		  ,g.[InstallDate]
		  ,g.[SID]
		  ,g.[Status]
		  ,g.[LastUpdate]
		  ,gmo.[UserSID]
		  ,gmo.[UserName]
	  FROM [dbo].[Device] d 
	  INNER JOIN [dbo].[DeviceLocalUserMemberOf] gmo ON d.Id = gmo.DeviceId
	  INNER JOIN [dbo].[DeviceLocalGroup] g ON gmo.DeviceId = g.DeviceId AND gmo.GroupSID = g.[SID] 
	  WHERE d.[ItemId] = @ItemId
END
GO");
		}

		public override void Down()
		{
		}

	}
}
