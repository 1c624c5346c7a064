/*
 * Seeds two email templates into UserSettings for user 1, each stored as one row per property (CC,
 * From, EnableLetter, Priority, AipLabelId, Subject, HtmlBody, TextBody) under a shared
 * SettingsName. TimesheetLockReminderEmployee greets one person and lists their unlocked weeks.
 * TimesheetLockSummaryWeekly either lists each entry of NotLockedWeekUsers with that entry's
 * weeks, or says all users have locked their timesheets. Each row is inserted only when no row
 * with the same UserID, SettingsName and PropertyName exists. Running Up again therefore adds
 * nothing and keeps any values already stored, including edited ones. The bodies name their data
 * through placeholders such as #UnlockedWeeks# and #NotLockedWeekUsers#, so the data supplied when
 * a template is filled must use these names.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// TimeSheet - Locked weeks – Email reminder
	/// Adds new Timesheet Lock Reminder email templates
	/// </summary>
	[FluentMigrator.Migration(4569, "[#13574] Add new Timesheet Lock Reminder email templates for Weekly Timesheet Lock Reminder scheduled task")]
	public class Migration4569 : FluentMigrator.Migration
	{
		/// <summary>
		/// Runs the two templates as two separate SQL scripts, and within each script GO splits the
		/// text into batches, one per property. Both scripts write only UserID 1 rows, and their
		/// SettingsName values differ, so neither call depends on the other having run.
		/// </summary>
		public override void Up()
		{
			// The C# verbatim string turns each doubled double quote into one, so the stored HTML
			// has ordinary double-quoted attribute values. DECLARE, SET and INSERT for HtmlBody
			// must share one batch because a T-SQL variable lasts only until the next GO; a GO
			// between them would leave the INSERT referring to an undeclared variable. Colors in
			// the CSS are written with ## rather than the single hashes that surround placeholders
			// such as #User.FirstName#. The plain-text body repeats the HTML content, writing each
			// week as a bullet line inside the same ad:foreach.
			this.Execute.Sql(@"
-- !!! Settings for the Timesheet Lock Reminder - Employee template !!!

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'TimesheetLockReminderEmployee' AND [PropertyName] = N'CC')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'TimesheetLockReminderEmployee', N'CC', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'TimesheetLockReminderEmployee' AND [PropertyName] = N'From')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'TimesheetLockReminderEmployee', N'From', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'TimesheetLockReminderEmployee' AND [PropertyName] = N'EnableLetter')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'TimesheetLockReminderEmployee', N'EnableLetter', 'True');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'TimesheetLockReminderEmployee' AND [PropertyName] = N'Priority')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'TimesheetLockReminderEmployee', N'Priority', 'Normal');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'TimesheetLockReminderEmployee' AND [PropertyName] = N'AipLabelId')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'TimesheetLockReminderEmployee', N'AipLabelId', '');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'TimesheetLockReminderEmployee' AND [PropertyName] = N'Subject')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'TimesheetLockReminderEmployee', N'Subject', N'Reminder: You have unlocked past weeks to submit');
END
GO

DECLARE @TimesheetLockReminderEmployeeHtmlBody nvarchar(max)

Set @TimesheetLockReminderEmployeeHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Timesheet Lock Reminder</title>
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
		<p>Hello #User.FirstName#,</p>
		
		<p>Our records show you have not locked the following weeks:</p>
		
		<ul>
			<ad:foreach collection=""#UnlockedWeeks#"" var=""week"" index=""i"">
			<li>#week.WeekStart# - #week.WeekEnd#</li>
			</ad:foreach>
		</ul>
		
		<p>Please log in and lock your timesheets as soon as possible.</p>

		<p style=""margin-top: 20px; font-weight: bold;"">
			The SyteRa Team<br/>
			1-800-555-0100
		</p>
    </div>
</body>
</html>';

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'TimesheetLockReminderEmployee' AND [PropertyName]= N'HtmlBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'TimesheetLockReminderEmployee', N'HtmlBody', @TimesheetLockReminderEmployeeHtmlBody)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'TimesheetLockReminderEmployee' AND [PropertyName]= N'TextBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'TimesheetLockReminderEmployee', N'TextBody', N'Timesheet Lock Reminder

Hello #User.FirstName#,

Our records show you have not locked the following weeks:

<ad:foreach collection=""#UnlockedWeeks#"" var=""week"" index=""i"">
• #week.WeekStart# - #week.WeekEnd#
</ad:foreach>

Please log in and lock your timesheets as soon as possible.

The SyteRa Team
1-800-555-0100')
END
GO
        ");

            // Builds the weekly summary the same way, but its Subject carries #RunDate# and its
            // body branches on #HasUnlockedWeeks#. When that value is true, an outer ad:foreach
            // over NotLockedWeekUsers writes one block per user, and an inner loop over that
            // user's UnlockedWeeks lists the weeks. Otherwise the ad:else part shows that all
            // users have locked their timesheets. For example, two users with three and one open
            // weeks give two blocks holding three and one list items. The text body uses separator
            // lines in place of the HTML blocks.
            this.Execute.Sql(@"
-- !!! Settings for the Timesheet Lock Summary - Weekly template !!!

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'TimesheetLockSummaryWeekly' AND [PropertyName] = N'CC')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'TimesheetLockSummaryWeekly', N'CC', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'TimesheetLockSummaryWeekly' AND [PropertyName] = N'From')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'TimesheetLockSummaryWeekly', N'From', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'TimesheetLockSummaryWeekly' AND [PropertyName] = N'EnableLetter')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'TimesheetLockSummaryWeekly', N'EnableLetter', 'True');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'TimesheetLockSummaryWeekly' AND [PropertyName] = N'Priority')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'TimesheetLockSummaryWeekly', N'Priority', 'Normal');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'TimesheetLockSummaryWeekly' AND [PropertyName] = N'AipLabelId')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'TimesheetLockSummaryWeekly', N'AipLabelId', '');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'TimesheetLockSummaryWeekly' AND [PropertyName] = N'Subject')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'TimesheetLockSummaryWeekly', N'Subject', N'Unlocked Timesheets – #RunDate#');
END
GO

DECLARE @TimesheetLockSummaryWeeklyHtmlBody nvarchar(max)

Set @TimesheetLockSummaryWeeklyHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Timesheet Lock Summary</title>
    <style type=""text/css"">
		.Summary { background-color: ##ffffff; padding: 5px; }
		.Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
		.Summary A { color: ##0153A4; }
		.Summary { font-family: Tahoma; font-size: 9pt; }
		.Summary H2 { font-size: 1.3em; color: ##1F4978; }
		.Summary UL { margin: 10px 0; padding-left: 20px; }
		.Summary LI { margin: 5px 0; }
		.UserBlock { margin-bottom: 30px; padding: 15px; border: 1px solid ##e5e5e5; background-color: ##fafafa; }
		.SuccessMessage { background-color: ##f0fff4; padding: 10px; margin: 10px 0; border-left: 4px solid ##22c55e; }
    </style>
</head>
<body>
    <div class=""Summary"">
		<p>Hello #User.FirstName#,</p>
		
		<ad:if test=""#HasUnlockedWeeks#"">
		<p>The following users have unlocked timesheet weeks:</p>
		
		<ad:foreach collection=""#NotLockedWeekUsers#"" var=""userEntry"" index=""i"">
		<div class=""UserBlock"">
			<h3>#userEntry.User.UserName# (#userEntry.User.Email#)</h3>
			
			<p><strong>Unsubmitted Weeks:</strong></p>
			<ul>
				<ad:foreach collection=""#userEntry.UnlockedWeeks#"" var=""week"" index=""j"">
				<li>#week.WeekStart# - #week.WeekEnd#</li>
				</ad:foreach>
			</ul>
		</div>
		</ad:foreach>
		<ad:else>
		<div class=""SuccessMessage"">
			<p><strong>All users have locked their timesheets.</strong></p>
		</div>
		</ad:if>

		<p style=""margin-top: 20px; font-weight: bold;"">
			The SyteRa Team<br/>
			1-800-555-0100
		</p>
    </div>
</body>
</html>';

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'TimesheetLockSummaryWeekly' AND [PropertyName]= N'HtmlBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'TimesheetLockSummaryWeekly', N'HtmlBody', @TimesheetLockSummaryWeeklyHtmlBody)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'TimesheetLockSummaryWeekly' AND [PropertyName]= N'TextBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'TimesheetLockSummaryWeekly', N'TextBody', N'Timesheet Lock Summary

Hello #User.FirstName#,

<ad:if test=""#HasUnlockedWeeks#"">
The following users have unlocked timesheet weeks:

<ad:foreach collection=""#NotLockedWeekUsers#"" var=""userEntry"" index=""i"">
============================================================
User: #userEntry.User.UserName# (#userEntry.User.Email#)

Unsubmitted Weeks:
<ad:foreach collection=""#userEntry.UnlockedWeeks#"" var=""week"" index=""j"">
• #week.WeekStart# - #week.WeekEnd#
</ad:foreach>
---
</ad:foreach>
<ad:else>
All users have locked their timesheets.
</ad:if>

The SyteRa Team
1-800-555-0100')
END
GO
");
		}

		/// <summary>
		/// Down makes no change, so rolling back past this migration leaves all inserted template
		/// rows in UserSettings.
		/// </summary>
		public override void Down()
		{
		}
	}
}
