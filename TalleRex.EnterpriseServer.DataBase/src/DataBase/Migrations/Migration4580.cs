/*
 * Registers a scheduler task for the guest users report and seeds the
 * GuestUsersReportSuccessNotificationLetter settings for UserID 1. Up first adds the ScheduleTasks
 * row and its three parameters, then the letter's UserSettings rows. The two scripts write to
 * different tables and neither reads the other's output, so their order carries no dependency.
 * Each insert sits behind its own IF NOT EXISTS, so running Up again adds only the rows that are
 * still missing.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4580, "#13565: [Azure > Guest Users] Add Scheduled Guest Users Report (Email + Scheduling)")]
	public class Migration4580 : Migration
	{
		public override void Up()
		{
			AddScheduleTaskWithParameters();
			AddMailTemplate();
		}

		public override void Down()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The task type is stored as an assembly-qualified name string, with the type name first
		/// and the assembly name after the comma, and the task gets RoleId 0. The inserts into
		/// ScheduleTasks and ScheduleTaskParameters use positional VALUES, so they depend on the
		/// column order of each table.
		/// </summary>
		private void AddScheduleTaskWithParameters()
		{
			// Each parameter is checked by TaskID and ParameterID together, so an existing row for
			// one parameter does not stop the others from being inserted. EMAIL and
			// ORGANIZATION_ID are typed String with NULL in the fourth position.
			// REMOVE_SCHEDULE_AFTER_EXECUTION is typed Boolean and has the text 'true' in that
			// position.
			Execute.Sql(@"
 DECLARE 
 	@TaskId nvarchar(100) = 'SCHEDULE_TASK_GUEST_USERS_REPORT',
 	@TaskType nvarchar(500) = 'TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks.GuestUsersReportTask, TalleRex.EnterpriseServer.Code',
 	@RoleId int = 0

--insert new task type
 IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTasks] WHERE TaskID = @TaskId)
 BEGIN
 	INSERT INTO [dbo].[ScheduleTasks] 
 	VALUES(@TaskId, @TaskType, @RoleId, 0)
 END

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = @TaskId AND ParameterID = 'EMAIL')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES(@TaskId, 'EMAIL', 'String', NULL, 1)
END

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = @TaskId AND ParameterID = 'ORGANIZATION_ID')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES(@TaskId, 'ORGANIZATION_ID', 'String', NULL, 2)
END

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = @TaskId AND ParameterID = 'REMOVE_SCHEDULE_AFTER_EXECUTION')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES(@TaskId, 'REMOVE_SCHEDULE_AFTER_EXECUTION', 'Boolean', 'true', 3)
END
GO
");
		}

		/// <summary>
		/// Seeds eight properties keyed by UserID, SettingsName and PropertyName. CC and AipLabelId
		/// are stored as empty strings, EnableLetter as 'True' and Priority as 'Normal', along with
		/// the sender, the subject and both bodies.
		/// </summary>
		private void AddMailTemplate()
		{
			// The HtmlBody variable is declared in the same batch as its INSERT because a T-SQL
			// variable does not survive past GO. Doubled quotes in this C# verbatim string become
			// single double quotes in the SQL, and the N prefix keeps the text nvarchar. The
			// #OrganizationName# token appears unchanged in Subject, HtmlBody and TextBody.
			// TextBody keeps the literal line breaks of the string.
			Execute.Sql(
 @"IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'GuestUsersReportSuccessNotificationLetter' AND [PropertyName] = N'CC')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GuestUsersReportSuccessNotificationLetter', N'CC', '');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'GuestUsersReportSuccessNotificationLetter' AND [PropertyName] = N'From')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GuestUsersReportSuccessNotificationLetter', N'From', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'GuestUsersReportSuccessNotificationLetter' AND [PropertyName] = N'EnableLetter')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GuestUsersReportSuccessNotificationLetter', N'EnableLetter', 'True');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'GuestUsersReportSuccessNotificationLetter' AND [PropertyName] = N'Priority')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GuestUsersReportSuccessNotificationLetter', N'Priority', 'Normal');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'GuestUsersReportSuccessNotificationLetter' AND [PropertyName] = N'AipLabelId')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GuestUsersReportSuccessNotificationLetter', N'AipLabelId', '');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'GuestUsersReportSuccessNotificationLetter' AND [PropertyName] = N'Subject')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GuestUsersReportSuccessNotificationLetter', N'Subject', N'Your Guest Users report for #OrganizationName# is ready');
END
GO

DECLARE @GuestUsersReportSuccessNotificationLetterHtmlBody nvarchar(max)

Set @GuestUsersReportSuccessNotificationLetterHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Guest Users Report</title>
    <style type=""text/css"">
		.Summary { background-color: ##ffffff; padding: 5px; }
		.Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
		.Summary A { color: ##0153A4; }
		.Summary { font-family: Tahoma; font-size: 9pt; }
		.Summary H2 { font-size: 1.3em; color: ##1F4978; }
		.Summary UL { margin: 10px 0; padding-left: 20px; }
		.Summary LI { margin: 5px 0; }
    </style>
</head>
<body>
    <div class=""Summary"">
		<p>Guest Users Report</p>
		
		<p>Attached please find the Guest Users report for #OrganizationName#.</p>
		
		<p>If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-010-0147 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to ebox@sytera.example
and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.</p>

		<p style=""margin-top: 20px; font-weight: bold;"">
			The SyteRa Team<br/>
			1-800-555-0100
		</p>
    </div>
</body>
</html>';

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'GuestUsersReportSuccessNotificationLetter' AND [PropertyName]= N'HtmlBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'GuestUsersReportSuccessNotificationLetter', N'HtmlBody', @GuestUsersReportSuccessNotificationLetterHtmlBody)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'GuestUsersReportSuccessNotificationLetter' AND [PropertyName]= N'TextBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'GuestUsersReportSuccessNotificationLetter', N'TextBody', N'Guest Users Report

Attached please find the Guest Users report for #OrganizationName#.

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-010-0147 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to ebox@sytera.example
and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.

The SyteRa Team
1-800-555-0100')
END
GO
        ");
		}
	}
}
