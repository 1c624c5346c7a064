/*
 * Seeds default settings for four email templates about time-entry change requests into
 * dbo.UserSettings. Each setting is a row for UserID 1, with the template name in SettingsName and
 * one row per property. Up passes four independent T-SQL scripts to FluentMigrator's Execute.Sql,
 * one per template, and each script writes the same eight properties: CC, From, EnableLetter,
 * Priority, AipLabelId, Subject, HtmlBody and TextBody. Every insert is guarded by IF NOT EXISTS
 * on UserID, SettingsName and PropertyName, so existing rows keep their values and a repeated run
 * adds only the rows that are missing. Bodies and some subjects hold #Name# placeholders and
 * ad:foreach / ad:if tags, which are stored as written for whatever renders the mail later.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator orders migrations by the number in this attribute and records each applied
    /// number, together with this description, in its version table. That means Up normally runs
    /// once per database. The IF NOT EXISTS guards still matter when a row with the same UserID,
    /// SettingsName and PropertyName already exists before this migration runs. In that case the
    /// existing value wins, and the text written here is not applied for that property.
    /// </summary>
    [Migration(4552, "[#13315] Add new Daily Change Request Approval Email templates and Bulk Change Request Approval Email template for grouped approval logic")]
    public class Migration4552 : Migration
    {
        /// <summary>
        /// Queues four scripts that have no dependencies on each other, so they can run in any
        /// order. Text passes through two escaping layers before it is stored. First, the C#
        /// verbatim string turns each doubled quote into one quote, so class=""Summary"" reaches
        /// SQL Server as class="Summary". Second, the T-SQL literal turns a doubled apostrophe into
        /// one apostrophe, so user''s, which the verbatim string leaves alone, is stored as user's.
        /// GO lines split each script into separate batches. A DECLAREd variable lives only inside
        /// its own batch.
        /// </summary>
        public override void Up()
        {
            #region DailyChangeRequestApprovalEmail

            // Approver digest template: the Subject is fixed text, while the bodies loop over
            // #DailyEntries#. Each entry supplies FullName, Email, DateForApproval,
            // OriginalTotalHours, NewTotalHours, LinkToApproveTime and a CheckIns collection. Each
            // check-in supplies TimeForApproval, Customer, Site, Tickets, Reason and Comment. The
            // inner loop uses its own var and index names (checkin, j), so dailyEntry stays
            // reachable inside it. For example, two entries with three and one check-ins render
            // two UserBlock divs and four table rows, each block with its own approval link.
            // @DailyChangeRequestHtmlBody is declared, set and inserted within one batch; a GO
            // placed between those steps would leave the variable undefined at the insert.
            Execute.Sql(@"
-- !!! Settings for the Daily Change Request Approval Email template !!!

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmail' AND [PropertyName] = N'CC')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmail', N'CC', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmail' AND [PropertyName] = N'From')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmail', N'From', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmail' AND [PropertyName] = N'EnableLetter')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmail', N'EnableLetter', 'True');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmail' AND [PropertyName] = N'Priority')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmail', N'Priority', 'Normal');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmail' AND [PropertyName] = N'AipLabelId')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmail', N'AipLabelId', '');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmail' AND [PropertyName] = N'Subject')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmail', N'Subject', N'Daily Change Request Approval Required');
END
GO

DECLARE @DailyChangeRequestHtmlBody nvarchar(max)

Set @DailyChangeRequestHtmlBody = N'<html xmlns=""""http://www.w3.org/1999/xhtml"""">
<head>
    <title>Daily Change Request Approval</title>
    <style type=""""text/css"""">
		.Summary { background-color: ##ffffff; padding: 5px; }
		.Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
		.Summary A { color: ##0153A4; }
		.Summary { font-family: Tahoma; font-size: 9pt; }
		.Summary H2 { font-size: 1.3em; color: ##1F4978; } 
		.Summary TABLE { border: solid 1px ##e5e5e5; border-collapse: collapse; width: 100%; }
		.Summary TH,
		.Summary TD.Label { padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: solid 1px ##e5e5e5; }
		.Summary TD { padding: 8px; font-size: 9pt; border: solid 1px ##e5e5e5; }
		.Summary TR:nth-child(even) { background-color: ##f9f9f9; }
		.SummaryBox { background-color: ##f0f0f0; padding: 10px; margin: 10px 0; border-left: 4px solid ##0153A4; }
		.UserBlock { margin-bottom: 30px; padding: 15px; border: 1px solid ##e5e5e5; background-color: ##fafafa; }
    </style>
</head>
<body>
    <div class=""Summary"">
		<p>Hello #User.FirstName#!</p>
		
		<p>The following users have submitted or modified time entries that require your approval:</p>
		
		<ad:foreach collection=""#DailyEntries#"" var=""dailyEntry"" index=""i"">
		<div class=""UserBlock"">
			<h3>#dailyEntry.FullName# (#dailyEntry.Email#)</h3>
			
			<div class=""SummaryBox"">
				<p><strong>Date:</strong> #dailyEntry.DateForApproval#</p>
				<p><strong>Original Total Hours:</strong> #dailyEntry.OriginalTotalHours# hrs</p>
				<p><strong>Proposed Total Hours:</strong> #dailyEntry.NewTotalHours# hrs</p>
			</div>
			
			<p><strong>Summary of changes:</strong></p>
			<table>
				<thead>
					<tr>
						<th>Time</th>
						<th>Customer</th>
						<th>Site</th>
						<th>Ticket</th>
						<th>Reason</th>
						<th>Comment</th>
					</tr>
				</thead>
				<tbody>
					<ad:foreach collection=""#dailyEntry.CheckIns#"" var=""checkin"" index=""j"">
					<tr>
						<td>#checkin.TimeForApproval#</td>
						<td>#checkin.Customer#</td>
						<td>#checkin.Site#</td>
						<td>#checkin.Tickets#</td>
						<td>#checkin.Reason#</td>
						<td>#checkin.Comment#</td>
					</tr>
					</ad:foreach>
				</tbody>
			</table>

			<p style=""margin-top: 15px; margin-bottom: 5px;"">
				<strong>Please use the following link to approve or decline this user''s changes:</strong><br/>
				<a href=""#dailyEntry.LinkToApproveTime#"">#dailyEntry.LinkToApproveTime#</a>
			</p>
		</div>
		</ad:foreach>

		<p style=""margin-top: 20px; font-size: 8pt; color: ##666;"">
			If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to ebox@fabrikam.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing Fabrikam.
		</p>

		<p style=""margin-top: 20px; font-weight: bold;"">
			The Fabrikam Team<br/>
			1-800-555-0100
		</p>
    </div>
</body>
</html>';

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmail' AND [PropertyName]= N'HtmlBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'DailyChangeRequestApprovalEmail', N'HtmlBody', @DailyChangeRequestHtmlBody)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmail' AND [PropertyName]= N'TextBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'DailyChangeRequestApprovalEmail', N'TextBody', N'Daily Change Request Approval

Hello #User.FirstName#!

The following users have submitted or modified time entries that require your approval:

<ad:foreach collection=""#DailyEntries#"" var=""dailyEntry"" index=""i"">
============================================================
User: #dailyEntry.FullName# (#dailyEntry.Email#)
Date: #dailyEntry.DateForApproval#
Original Total Hours: #dailyEntry.OriginalTotalHours# hrs
Proposed Total Hours: #dailyEntry.NewTotalHours# hrs

Summary of changes:

<ad:foreach collection=""#dailyEntry.CheckIns#"" var=""checkin"" index=""j"">
- Time: #checkin.TimeForApproval#
- Customer: #checkin.Customer#
- Site: #checkin.Site#
- Ticket: #checkin.Tickets#
- Reason: #checkin.Reason#
- Comment: #checkin.Comment#
---
</ad:foreach>

Please use the following link to approve or decline this user''s changes:
#dailyEntry.LinkToApproveTime#

</ad:foreach>

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to ebox@fabrikam.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing Fabrikam.

The Fabrikam Team
1-800-555-0100')
END
GO
        ");

            #endregion

            #region DailyChangeRequestApprovalEmailForUser

            // Requester notice template for a single request. #IsApproved# selects both the
            // wording and the extra CSS class. With IsApproved true, the box renders as class
            // "SummaryBox StatusApproved" and the sentence reads "approved"; otherwise it uses
            // StatusRejected and "rejected". Header figures come from RequestUser, while the table
            // rows come from a separate DayEntry.CheckIns collection, so both objects must be
            // supplied when rendering. The Subject embeds RequestUser placeholders and en dashes,
            // and its N'' prefix keeps those non-ASCII dashes as Unicode in the nvarchar column
            // instead of converting them through the database code page. TextBody repeats the same
            // fields without markup.
            Execute.Sql(@"
-- !!! Settings for the Daily Change Request Approval Email For User template !!!

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForUser' AND [PropertyName] = N'CC')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmailForUser', N'CC', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForUser' AND [PropertyName] = N'From')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmailForUser', N'From', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForUser' AND [PropertyName] = N'EnableLetter')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmailForUser', N'EnableLetter', 'True');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForUser' AND [PropertyName] = N'Priority')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmailForUser', N'Priority', 'Normal');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForUser' AND [PropertyName] = N'AipLabelId')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmailForUser', N'AipLabelId', '');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForUser' AND [PropertyName] = N'Subject')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmailForUser', N'Subject', N'Daily Change Request Approval – #RequestUser.FullName# – #RequestUser.DateForApproval#');
END
GO

DECLARE @DailyChangeRequestForUserHtmlBody nvarchar(max)

Set @DailyChangeRequestForUserHtmlBody = N'<html xmlns=""""http://www.w3.org/1999/xhtml"""">
<head>
    <title>Daily Change Request Approval</title>
    <style type=""""text/css"""">
		.Summary { background-color: ##ffffff; padding: 5px; }
		.Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
		.Summary A { color: ##0153A4; }
		.Summary { font-family: Tahoma; font-size: 9pt; }
		.Summary H2 { font-size: 1.3em; color: ##1F4978; } 
		.Summary TABLE { border: solid 1px ##e5e5e5; border-collapse: collapse; width: 100%; }
		.Summary TH,
		.Summary TD.Label { padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: solid 1px ##e5e5e5; }
		.Summary TD { padding: 8px; font-size: 9pt; border: solid 1px ##e5e5e5; }
		.Summary TR:nth-child(even) { background-color: ##f9f9f9; }
		.SummaryBox { background-color: ##f0f0f0; padding: 10px; margin: 10px 0; border-left: 4px solid ##0153A4; }
		.StatusApproved { background-color: ##f0fff4; border-left-color: ##22c55e; }
		.StatusRejected { background-color: ##fef2f2; border-left-color: ##ef4444; }
    </style>
</head>
<body>
    <div class=""Summary"">
		<p>Hello #User.FirstName#!</p>
		
		<p>Your time entry request for the following date has been <ad:if test=""#IsApproved#""><strong>approved</strong><ad:else><strong>rejected</strong></ad:if>.</p>
		
		<div class=""SummaryBox <ad:if test=""#IsApproved#"">StatusApproved<ad:else>StatusRejected</ad:if>"""">
			<p><strong>Date:</strong> #RequestUser.DateForApproval#</p>
			<p><strong>Original Total Hours:</strong> #RequestUser.OriginalTotalHours# hrs</p>
			<p><strong>Final Total Hours:</strong> #RequestUser.NewTotalHours# hrs</p>
		</div>
		
		<p><strong>Summary of your submitted entries:</strong></p>
		<table>
			<thead>
				<tr>
					<th>Time</th>
					<th>Customer</th>
					<th>Site</th>
					<th>Ticket</th>
					<th>Reason</th>
					<th>Comment</th>
				</tr>
			</thead>
			<tbody>
				<ad:foreach collection=""#DayEntry.CheckIns#"" var=""entry"" index=""i"">
				<tr>
					<td>#entry.TimeForApproval#</td>
					<td>#entry.Customer#</td>
					<td>#entry.Site#</td>
					<td>#entry.Tickets#</td>
					<td>#entry.Reason#</td>
					<td>#entry.Comment#</td>
				</tr>
				</ad:foreach>
			</tbody>
		</table>

		<p style=""margin-top: 20px; font-size: 8pt; color: ##666;"">
			If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to ebox@fabrikam.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing Fabrikam.
		</p>

		<p style=""margin-top: 20px; font-weight: bold;"">
			The Fabrikam Team<br/>
			1-800-555-0100
		</p>
    </div>
</body>
</html>';

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForUser' AND [PropertyName]= N'HtmlBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'DailyChangeRequestApprovalEmailForUser', N'HtmlBody', @DailyChangeRequestForUserHtmlBody)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForUser' AND [PropertyName]= N'TextBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'DailyChangeRequestApprovalEmailForUser', N'TextBody', N'Daily Change Request Approval

Hello #User.FirstName#!

Your time entry request for the following date has been <ad:if test=""#IsApproved#"">approved<ad:else>rejected</ad:if>.

Date: #RequestUser.DateForApproval#
Original Total Hours: #RequestUser.OriginalTotalHours# hrs
Final Total Hours: #RequestUser.NewTotalHours# hrs

Summary of your submitted entries:

<ad:foreach collection=""#DayEntry.CheckIns#"" var=""entry"" index=""i"">
- Time: #entry.TimeForApproval#
- Customer: #entry.Customer#
- Site: #entry.Site#
- Ticket: #entry.Tickets#
- Reason: #entry.Reason#
- Comment: #entry.Comment#

</ad:foreach>

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to ebox@fabrikam.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing Fabrikam.

The Fabrikam Team
1-800-555-0100')
END
GO
");

            #endregion

            #region DailyChangeRequestApprovalEmailForAuthorizer

            // Authorizer notice template: it has the same shape as the requester notice and also
            // names the deciding AuthorizerUser.FullName and the requester's Email. Here the
            // Subject holds an ad:if of its own, so the subject line changes with the outcome.
            // With IsApproved false, the subject renders as the requester name, date and then
            // "Rejected", each separated by an en dash, and the body box takes the StatusRejected
            // class. The body reads RequestUser, AuthorizerUser, IsApproved and DayEntry.CheckIns,
            // so all four must be available to the renderer.
            // @DailyChangeRequestForAuthorizerHtmlBody follows the same single-batch rule as the
            // other HTML variables.
            Execute.Sql(@"
-- !!! Settings for the Daily Change Request Approval Email For Authorizer template !!!

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForAuthorizer' AND [PropertyName] = N'CC')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmailForAuthorizer', N'CC', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForAuthorizer' AND [PropertyName] = N'From')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmailForAuthorizer', N'From', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForAuthorizer' AND [PropertyName] = N'EnableLetter')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmailForAuthorizer', N'EnableLetter', 'True');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForAuthorizer' AND [PropertyName] = N'Priority')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmailForAuthorizer', N'Priority', 'Normal');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForAuthorizer' AND [PropertyName] = N'AipLabelId')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmailForAuthorizer', N'AipLabelId', '');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForAuthorizer' AND [PropertyName] = N'Subject')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmailForAuthorizer', N'Subject', N'Daily Change Request – #RequestUser.FullName# – #RequestUser.DateForApproval# – <ad:if test=""#IsApproved#"">Approved<ad:else>Rejected</ad:if>');
END
GO

DECLARE @DailyChangeRequestForAuthorizerHtmlBody nvarchar(max)

Set @DailyChangeRequestForAuthorizerHtmlBody = N'<html xmlns=""""http://www.w3.org/1999/xhtml"""">
<head>
    <title>Daily Change Request Approval</title>
    <style type=""""text/css"""">
		.Summary { background-color: ##ffffff; padding: 5px; }
		.Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
		.Summary A { color: ##0153A4; }
		.Summary { font-family: Tahoma; font-size: 9pt; }
		.Summary H2 { font-size: 1.3em; color: ##1F4978; } 
		.Summary TABLE { border: solid 1px ##e5e5e5; border-collapse: collapse; width: 100%; }
		.Summary TH,
		.Summary TD.Label { padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: solid 1px ##e5e5e5; }
		.Summary TD { padding: 8px; font-size: 9pt; border: solid 1px ##e5e5e5; }
		.Summary TR:nth-child(even) { background-color: ##f9f9f9; }
		.SummaryBox { background-color: ##f0f0f0; padding: 10px; margin: 10px 0; border-left: 4px solid ##0153A4; }
		.StatusApproved { background-color: ##f0fff4; border-left-color: ##22c55e; }
		.StatusRejected { background-color: ##fef2f2; border-left-color: ##ef4444; }
    </style>
</head>
<body>
    <div class=""Summary"">
		<p>Hello #User.FirstName#!</p>
		
		<p>A Change Request for user <strong>#RequestUser.FullName#</strong> (#RequestUser.Email#) has been <ad:if test=""#IsApproved#""><strong>approved</strong><ad:else><strong>rejected</strong></ad:if> by Authorizer <strong>#AuthorizerUser.FullName#</strong>.</p>
		
		<div class=""SummaryBox <ad:if test=""#IsApproved#"">StatusApproved<ad:else>StatusRejected</ad:if>"""">
			<p><strong>Date:</strong> #RequestUser.DateForApproval#</p>
			<p><strong>Original Total Hours:</strong> #RequestUser.OriginalTotalHours# hrs</p>
			<p><strong>Final Total Hours:</strong> #RequestUser.NewTotalHours# hrs</p>
		</div>
		
		<p><strong>Summary of submitted entries:</strong></p>
		<table>
			<thead>
				<tr>
					<th>Time</th>
					<th>Customer</th>
					<th>Site</th>
					<th>Ticket</th>
					<th>Reason</th>
					<th>Comment</th>
				</tr>
			</thead>
			<tbody>
				<ad:foreach collection=""#DayEntry.CheckIns#"" var=""entry"" index=""i"">
				<tr>
					<td>#entry.TimeForApproval#</td>
					<td>#entry.Customer#</td>
					<td>#entry.Site#</td>
					<td>#entry.Tickets#</td>
					<td>#entry.Reason#</td>
					<td>#entry.Comment#</td>
				</tr>
				</ad:foreach>
			</tbody>
		</table>

		<p style=""margin-top: 20px; font-size: 8pt; color: ##666;"">
			If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to ebox@fabrikam.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing Fabrikam.
		</p>

		<p style=""margin-top: 20px; font-weight: bold;"">
			The Fabrikam Team<br/>
			1-800-555-0100
		</p>
    </div>
</body>
</html>';

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForAuthorizer' AND [PropertyName]= N'HtmlBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'DailyChangeRequestApprovalEmailForAuthorizer', N'HtmlBody', @DailyChangeRequestForAuthorizerHtmlBody)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForAuthorizer' AND [PropertyName]= N'TextBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'DailyChangeRequestApprovalEmailForAuthorizer', N'TextBody', N'Daily Change Request Approval

Hello #User.FirstName#!

A Change Request for user #RequestUser.FullName# (#RequestUser.Email#) has been <ad:if test=""#IsApproved#"">approved<ad:else>rejected</ad:if> by Authorizer #AuthorizerUser.FullName#.

Date: #RequestUser.DateForApproval#
Original Total Hours: #RequestUser.OriginalTotalHours# hrs
Final Total Hours: #RequestUser.NewTotalHours# hrs

Summary of submitted entries:

<ad:foreach collection=""#DayEntry.CheckIns#"" var=""entry"" index=""i"">
- Time: #entry.TimeForApproval#
- Customer: #entry.Customer#
- Site: #entry.Site#
- Ticket: #entry.Tickets#
- Reason: #entry.Reason#
- Comment: #entry.Comment#

</ad:foreach>

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to ebox@fabrikam.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing Fabrikam.

The Fabrikam Team
1-800-555-0100')
END
GO
");

            #endregion

            #region BulkChangeRequestApprovalEmailForAuthorizer

            // Bulk authorizer template: one #IsApproved# value sets the wording for the whole
            // mail, and #ApprovedEntries# is looped to render one EntryBlock per request. Each
            // entry carries user details, hour totals and its own CheckIns, which the nested loop
            // renders as table rows under checkin/j. For example, three entries with two check-ins
            // each give three blocks and six rows, all described by the single
            // approved-or-rejected sentence at the top. In TextBody, a --- line after each entry
            // separates the requests. The Subject combines the ad:if outcome with
            // AuthorizerUser.FullName.
            Execute.Sql(@"
-- !!! Settings for the Bulk Change Request Approval Email For Authorizer template !!!

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'BulkChangeRequestApprovalEmailForAuthorizer' AND [PropertyName] = N'CC')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'BulkChangeRequestApprovalEmailForAuthorizer', N'CC', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'BulkChangeRequestApprovalEmailForAuthorizer' AND [PropertyName] = N'From')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'BulkChangeRequestApprovalEmailForAuthorizer', N'From', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'BulkChangeRequestApprovalEmailForAuthorizer' AND [PropertyName] = N'EnableLetter')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'BulkChangeRequestApprovalEmailForAuthorizer', N'EnableLetter', 'True');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'BulkChangeRequestApprovalEmailForAuthorizer' AND [PropertyName] = N'Priority')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'BulkChangeRequestApprovalEmailForAuthorizer', N'Priority', 'Normal');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'BulkChangeRequestApprovalEmailForAuthorizer' AND [PropertyName] = N'AipLabelId')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'BulkChangeRequestApprovalEmailForAuthorizer', N'AipLabelId', '');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'BulkChangeRequestApprovalEmailForAuthorizer' AND [PropertyName] = N'Subject')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'BulkChangeRequestApprovalEmailForAuthorizer', N'Subject', N'Bulk Change Request – <ad:if test=""#IsApproved#"">Approved<ad:else>Rejected</ad:if> by #AuthorizerUser.FullName#');
END
GO

DECLARE @BulkChangeRequestForAuthorizerHtmlBody nvarchar(max)

Set @BulkChangeRequestForAuthorizerHtmlBody = N'<html xmlns=""""http://www.w3.org/1999/xhtml"""">
<head>
    <title>Bulk Change Request Approval</title>
    <style type=""""text/css"""">
		.Summary { background-color: ##ffffff; padding: 5px; }
		.Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
		.Summary A { color: ##0153A4; }
		.Summary { font-family: Tahoma; font-size: 9pt; }
		.Summary H2 { font-size: 1.3em; color: ##1F4978; } 
		.Summary TABLE { border: solid 1px ##e5e5e5; border-collapse: collapse; width: 100%; }
		.Summary TH,
		.Summary TD.Label { padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: solid 1px ##e5e5e5; }
		.Summary TD { padding: 8px; font-size: 9pt; border: solid 1px ##e5e5e5; }
		.Summary TR:nth-child(even) { background-color: ##f9f9f9; }
		.SummaryBox { background-color: ##f0f0f0; padding: 10px; margin: 10px 0; border-left: 4px solid ##0153A4; }
		.StatusApproved { background-color: ##f0fff4; border-left-color: ##22c55e; }
		.StatusRejected { background-color: ##fef2f2; border-left-color: ##ef4444; }
		.EntryBlock { margin-bottom: 20px; padding: 10px; border: 1px solid ##e5e5e5; }
    </style>
</head>
<body>
    <div class=""Summary"">
		<p>Hello #User.FirstName#!</p>
		
		<p>Multiple Change Requests were <ad:if test=""#IsApproved#""><strong>approved</strong><ad:else><strong>rejected</strong></ad:if> by Authorizer <strong>#AuthorizerUser.FullName#</strong>.</p>
		
		<p><strong>Details below:</strong></p>
		
		<ad:foreach collection=""#ApprovedEntries#"" var=""entry"" index=""i"">
		<div class=""EntryBlock"">
			<p><strong>User:</strong> #entry.FullName# (#entry.Email#)</p>
			<p><strong>Date:</strong> #entry.DateForApproval#</p>
			<p><strong>Original Total Hours:</strong> #entry.OriginalTotalHours# hrs</p>
			<p><strong>Final Total Hours:</strong> #entry.NewTotalHours# hrs</p>
			
			<p><strong>Submitted entries:</strong></p>
			<table>
				<thead>
					<tr>
						<th>Time</th>
						<th>Customer</th>
						<th>Site</th>
						<th>Ticket</th>
						<th>Reason</th>
						<th>Comment</th>
					</tr>
				</thead>
				<tbody>
					<ad:foreach collection=""#entry.CheckIns#"" var=""checkin"" index=""j"">
					<tr>
						<td>#checkin.TimeForApproval#</td>
						<td>#checkin.Customer#</td>
						<td>#checkin.Site#</td>
						<td>#checkin.Tickets#</td>
						<td>#checkin.Reason#</td>
						<td>#checkin.Comment#</td>
					</tr>
					</ad:foreach>
				</tbody>
			</table>
		</div>
		</ad:foreach>

		<p style=""margin-top: 20px; font-size: 8pt; color: ##666;"">
			If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to ebox@fabrikam.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing Fabrikam.
		</p>

		<p style=""margin-top: 20px; font-weight: bold;"">
			The Fabrikam Team<br/>
			1-800-555-0100
		</p>
    </div>
</body>
</html>';

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'BulkChangeRequestApprovalEmailForAuthorizer' AND [PropertyName]= N'HtmlBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'BulkChangeRequestApprovalEmailForAuthorizer', N'HtmlBody', @BulkChangeRequestForAuthorizerHtmlBody)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'BulkChangeRequestApprovalEmailForAuthorizer' AND [PropertyName]= N'TextBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'BulkChangeRequestApprovalEmailForAuthorizer', N'TextBody', N'Bulk Change Request Approval

Hello #User.FirstName#!

Multiple Change Requests were <ad:if test=""#IsApproved#"">approved<ad:else>rejected</ad:if> by Authorizer #AuthorizerUser.FullName#.

Details below:

<ad:foreach collection=""#ApprovedEntries#"" var=""entry"" index=""i"">
User: #entry.FullName# (#entry.Email#)
Date: #entry.DateForApproval#
Original Total Hours: #entry.OriginalTotalHours# hrs
Final Total Hours: #entry.NewTotalHours# hrs

Submitted entries:
<ad:foreach collection=""#entry.CheckIns#"" var=""checkin"" index=""j"">
- Time: #checkin.TimeForApproval#
- Customer: #checkin.Customer#
- Site: #checkin.Site#
- Ticket: #checkin.Tickets#
- Reason: #checkin.Reason#
- Comment: #checkin.Comment#
</ad:foreach>

---
</ad:foreach>

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to ebox@fabrikam.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing Fabrikam.

The Fabrikam Team
1-800-555-0100')
END
GO
");

            #endregion
        }

        /// <summary>
        /// FluentMigrator calls Down when rolling back below this migration's version. With this
        /// empty body, a rollback changes no data, so the 32 rows written by Up (eight properties
        /// for each of four templates) stay in UserSettings. If Up runs again afterwards, the IF
        /// NOT EXISTS guards find those rows and insert nothing. Any edited template text would
        /// therefore not replace the stored values.
        /// </summary>
        public override void Down()
        {
        }
    }
}
