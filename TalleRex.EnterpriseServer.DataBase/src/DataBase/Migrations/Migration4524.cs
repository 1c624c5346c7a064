/*
 * Adds the Boolean NOT_ESCALATE_AFTER_HOURS parameter, default 'false', to seven scheduled tasks,
 * each at its own ParameterOrder in that task's parameter list.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4524, "User Story 13331: [Telrivan] After Hours - don't pass tickets from Scheduled Task")]
	public class Migration4524 : Migration
	{
		public override void Up()
		{
			// Each block is independent, with its own NOT EXISTS check on the TaskID and
			// ParameterID pair and its own GO-separated batch. Tasks that already have the
			// parameter are skipped while the rest still get it. The order differs per task:
			// SCHEDULE_TASK_DEVICES_REPORT gets 31, one past the WINDOWS11_COMPATIBLE parameter
			// that version 4514 put at 30, while SCHEDULE_TASK_GDAP_ADMIN_RELATIONSHIPS_CHECKING
			// and SCHEDULE_TASK_AZURE_APPS_EXPIRATION_MAINTENANCE both use 6. The INSERTs name no
			// columns, so they only land correctly while the table keeps exactly TaskID,
			// ParameterID, DataTypeID, DefaultValue and ParameterOrder in that order.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_MAILBOXES_SPACE_REPORT' AND ParameterID = 'NOT_ESCALATE_AFTER_HOURS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_MAILBOXES_SPACE_REPORT', 'NOT_ESCALATE_AFTER_HOURS', 'Boolean', 'false', 4)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_GDAP_ADMIN_RELATIONSHIPS_CHECKING' AND ParameterID = 'NOT_ESCALATE_AFTER_HOURS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_GDAP_ADMIN_RELATIONSHIPS_CHECKING', 'NOT_ESCALATE_AFTER_HOURS', 'Boolean', 'false', 6)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_ULTIPRO_SYNC' AND ParameterID = 'NOT_ESCALATE_AFTER_HOURS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_ULTIPRO_SYNC', 'NOT_ESCALATE_AFTER_HOURS', 'Boolean', 'false', 3)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_SERVICE_DESK_CONNECT_WISE_SYNC' AND ParameterID = 'NOT_ESCALATE_AFTER_HOURS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_SERVICE_DESK_CONNECT_WISE_SYNC', 'NOT_ESCALATE_AFTER_HOURS', 'Boolean', 'false', 2)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_AZURE_APPS_EXPIRATION_MAINTENANCE' AND ParameterID = 'NOT_ESCALATE_AFTER_HOURS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_AZURE_APPS_EXPIRATION_MAINTENANCE', 'NOT_ESCALATE_AFTER_HOURS', 'Boolean', 'false', 6)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_DEVICES_REPORT' AND ParameterID = 'NOT_ESCALATE_AFTER_HOURS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_DEVICES_REPORT', 'NOT_ESCALATE_AFTER_HOURS', 'Boolean', 'false', 31)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_DOMAIN_EXPIRATION' AND ParameterID = 'NOT_ESCALATE_AFTER_HOURS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_DOMAIN_EXPIRATION', 'NOT_ESCALATE_AFTER_HOURS', 'Boolean', 'false', 11)
END
GO
");
		}

		public override void Down()
		{
		}
	}
}
