/*
 * Seeds four e-mail templates into the UserSettings table for UserID 1, with one row per template
 * property, all through raw T-SQL run by FluentMigrator. Up sends four separate scripts, one per
 * template: a daily digest asking an approver to review changed time entries, a per-day result for
 * the requesting user, the same result for an authorizer, and a bulk result covering several users
 * at once. Every insert is guarded by an existence check on the UserID, SettingsName and
 * PropertyName triple, so rows already present are kept as they are and a rerun adds nothing. Down
 * is empty, so rolling back leaves the rows in place.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The version number in the attribute orders this migration among the others, and
    /// FluentMigrator records it once applied. Because of that, editing the template text here
    /// changes nothing on a database that has already run version 4545. The IF NOT EXISTS guards
    /// also mean that a rerun never replaces a row that is already there.
    /// </summary>
    [Migration(4545, "[#13315] Add new Daily Change Request Approval Email templates and Bulk Change Request Approval Email template for grouped approval logic")]
    public class Migration4545 : Migration
    {
        /// <summary>
        /// Runs the four scripts in sequence, each as its own Execute.Sql call, and each script
        /// holds every statement for one SettingsName. Every script writes the same eight
        /// properties: CC, From, EnableLetter, Priority, AipLabelId, Subject, HtmlBody and
        /// TextBody. The scripts share no variables and none reads another's rows, so their order
        /// carries no dependency. If a statement fails partway, the rows written by earlier batches
        /// are not undone by anything in this method.
        /// </summary>
        public override void Up()
        {
            // Daily digest for an approver. The outer ad:foreach walks DailyEntries, one block per
            // user and day, and the inner loop lists that entry's CheckIns as table rows. Each
            // block ends with its own LinkToApproveTime, so one mail can carry several approval
            // links. The HTML body goes through @DailyChangeRequestHtmlBody, and the DECLARE, SET
            // and INSERT must stay inside one GO-delimited batch, because a T-SQL variable does
            // not outlive its batch. Apostrophes in the template text are doubled, as in user''s,
            // because a single quote would otherwise end the N'...' literal. The TextBody repeats
            // the same placeholders in plain text, so the two bodies should be kept in step.
            Execute.Sql("""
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

                Set @DailyChangeRequestHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
                <head>
                    <title>Daily Change Request Approval</title>
                    <style type=""text/css"">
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
                    <div class="Summary">
                		<p>Hello #User.FirstName#!</p>
                		
                		<p>The following users have submitted or modified time entries that require your approval:</p>
                		
                		<ad:foreach collection="#DailyEntries#" var="dailyEntry" index="i">
                		<div class="UserBlock">
                			<h3>#dailyEntry.FullName# (#dailyEntry.Email#)</h3>
                			
                			<div class="SummaryBox">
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
                					<ad:foreach collection="#dailyEntry.CheckIns#" var="checkin" index="j">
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

                			<p style="margin-top: 15px; margin-bottom: 5px;">
                				<strong>Please use the following link to approve or decline this user''s changes:</strong><br/>
                				<a href=""#dailyEntry.LinkToApproveTime#"">#dailyEntry.LinkToApproveTime#</a>
                			</p>
                		</div>
                		</ad:foreach>

                		<p style="margin-top: 20px; font-size: 8pt; color: ##666;">
                			If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to afterhours@helpdesk.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.
                		</p>

                		<p style="margin-top: 20px; font-weight: bold;">
                			The SyteRa Team<br/>
                			1-800-555-0199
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

                <ad:foreach collection="#DailyEntries#" var="dailyEntry" index="i">
                ============================================================
                User: #dailyEntry.FullName# (#dailyEntry.Email#)
                Date: #dailyEntry.DateForApproval#
                Original Total Hours: #dailyEntry.OriginalTotalHours# hrs
                Proposed Total Hours: #dailyEntry.NewTotalHours# hrs

                Summary of changes:

                <ad:foreach collection="#dailyEntry.CheckIns#" var="checkin" index="j">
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

                If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to afterhours@helpdesk.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.

                The SyteRa Team
                1-800-555-0199')
                END
                GO
                """);

                        // Result mail for the user who made the request, under SettingsName
                        // DailyChangeRequestApprovalEmailForUser. Unlike the digest, its Subject
                        // contains placeholders, #RequestUser.FullName# and
                        // #RequestUser.DateForApproval#. The body reads its header values from
                        // RequestUser but its table rows from DayEntry.CheckIns, so the data
                        // handed to this template needs both objects. The ad:if on IsApproved is
                        // used twice: once to choose the word approved or rejected, and once
                        // inside the class attribute to add StatusApproved or StatusRejected to
                        // the SummaryBox div. That gives the box a green or red left border and
                        // tint.
                        Execute.Sql("""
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

                Set @DailyChangeRequestForUserHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
                <head>
                    <title>Daily Change Request Approval</title>
                    <style type=""text/css"">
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
                    <div class="Summary">
                		<p>Hello #User.FirstName#!</p>
                		
                		<p>Your time entry request for the following date has been <ad:if test="#IsApproved#"><strong>approved</strong><ad:else><strong>rejected</strong></ad:if>.</p>
                		
                		<div class="SummaryBox <ad:if test="#IsApproved#">StatusApproved<ad:else>StatusRejected</ad:if>"">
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
                				<ad:foreach collection="#DayEntry.CheckIns#" var="entry" index="i">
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

                		<p style="margin-top: 20px; font-size: 8pt; color: ##666;">
                			If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to afterhours@helpdesk.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.
                		</p>

                		<p style="margin-top: 20px; font-weight: bold;">
                			The SyteRa Team<br/>
                			1-800-555-0199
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

                Your time entry request for the following date has been <ad:if test="#IsApproved#">approved<ad:else>rejected</ad:if>.

                Date: #RequestUser.DateForApproval#
                Original Total Hours: #RequestUser.OriginalTotalHours# hrs
                Final Total Hours: #RequestUser.NewTotalHours# hrs

                Summary of your submitted entries:

                <ad:foreach collection="#DayEntry.CheckIns#" var="entry" index="i">
                - Time: #entry.TimeForApproval#
                - Customer: #entry.Customer#
                - Site: #entry.Site#
                - Ticket: #entry.Tickets#
                - Reason: #entry.Reason#
                - Comment: #entry.Comment#

                </ad:foreach>

                If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to afterhours@helpdesk.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.

                The SyteRa Team
                1-800-555-0199')
                END
                GO
                """);

                        // Result mail for an authorizer, under
                        // DailyChangeRequestApprovalEmailForAuthorizer. It has the same layout and
                        // the same RequestUser and DayEntry.CheckIns sources as the user version.
                        // It adds the requester's FullName and Email to the opening sentence and
                        // names the deciding person through #AuthorizerUser.FullName#. Its Subject
                        // also holds an ad:if on IsApproved, so the subject line ends in Approved
                        // or Rejected. That only works if subjects pass through the same template
                        // processing as the bodies. The text body uses the same placeholders
                        // without the status styling.
                        Execute.Sql("""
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
                	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'DailyChangeRequestApprovalEmailForAuthorizer', N'Subject', N'Daily Change Request – #RequestUser.FullName# – #RequestUser.DateForApproval# – <ad:if test="#IsApproved#">Approved<ad:else>Rejected</ad:if>');
                END
                GO

                DECLARE @DailyChangeRequestForAuthorizerHtmlBody nvarchar(max)

                Set @DailyChangeRequestForAuthorizerHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
                <head>
                    <title>Daily Change Request Approval</title>
                    <style type=""text/css"">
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
                    <div class="Summary">
                		<p>Hello #User.FirstName#!</p>
                		
                		<p>A Change Request for user <strong>#RequestUser.FullName#</strong> (#RequestUser.Email#) has been <ad:if test="#IsApproved#"><strong>approved</strong><ad:else><strong>rejected</strong></ad:if> by Authorizer <strong>#AuthorizerUser.FullName#</strong>.</p>
                		
                		<div class="SummaryBox <ad:if test="#IsApproved#">StatusApproved<ad:else>StatusRejected</ad:if>"">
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
                				<ad:foreach collection="#DayEntry.CheckIns#" var="entry" index="i">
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

                		<p style="margin-top: 20px; font-size: 8pt; color: ##666;">
                			If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to afterhours@helpdesk.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.
                		</p>

                		<p style="margin-top: 20px; font-weight: bold;">
                			The SyteRa Team<br/>
                			1-800-555-0199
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

                A Change Request for user #RequestUser.FullName# (#RequestUser.Email#) has been <ad:if test="#IsApproved#">approved<ad:else>rejected</ad:if> by Authorizer #AuthorizerUser.FullName#.

                Date: #RequestUser.DateForApproval#
                Original Total Hours: #RequestUser.OriginalTotalHours# hrs
                Final Total Hours: #RequestUser.NewTotalHours# hrs

                Summary of submitted entries:

                <ad:foreach collection="#DayEntry.CheckIns#" var="entry" index="i">
                - Time: #entry.TimeForApproval#
                - Customer: #entry.Customer#
                - Site: #entry.Site#
                - Ticket: #entry.Tickets#
                - Reason: #entry.Reason#
                - Comment: #entry.Comment#

                </ad:foreach>

                If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to afterhours@helpdesk.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.

                The SyteRa Team
                1-800-555-0199')
                END
                GO
                """);

                        // Bulk result mail under BulkChangeRequestApprovalEmailForAuthorizer,
                        // covering several users and days at once. A single IsApproved value sets
                        // the wording for the whole mail. Even when that value is false, the
                        // entries are read from the collection named ApprovedEntries. Each entry
                        // brings its own FullName, Email, DateForApproval, totals and CheckIns, so
                        // every EntryBlock div nests a table of that entry's check-ins. Unlike the
                        // two daily result templates, the blocks do not use the StatusApproved or
                        // StatusRejected classes, although this style sheet declares them. In the
                        // text body, a --- line closes each entry after its inner loop.
                        Execute.Sql("""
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
                	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'BulkChangeRequestApprovalEmailForAuthorizer', N'Subject', N'Bulk Change Request – <ad:if test="#IsApproved#">Approved<ad:else>Rejected</ad:if> by #AuthorizerUser.FullName#');
                END
                GO

                DECLARE @BulkChangeRequestForAuthorizerHtmlBody nvarchar(max)

                Set @BulkChangeRequestForAuthorizerHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
                <head>
                    <title>Bulk Change Request Approval</title>
                    <style type=""text/css"">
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
                    <div class="Summary">
                		<p>Hello #User.FirstName#!</p>
                		
                		<p>Multiple Change Requests were <ad:if test="#IsApproved#"><strong>approved</strong><ad:else><strong>rejected</strong></ad:if> by Authorizer <strong>#AuthorizerUser.FullName#</strong>.</p>
                		
                		<p><strong>Details below:</strong></p>
                		
                		<ad:foreach collection="#ApprovedEntries#" var="entry" index="i">
                		<div class="EntryBlock">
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
                					<ad:foreach collection="#entry.CheckIns#" var="checkin" index="j">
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

                		<p style="margin-top: 20px; font-size: 8pt; color: ##666;">
                			If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to afterhours@helpdesk.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.
                		</p>

                		<p style="margin-top: 20px; font-weight: bold;">
                			The SyteRa Team<br/>
                			1-800-555-0199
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

                Multiple Change Requests were <ad:if test="#IsApproved#">approved<ad:else>rejected</ad:if> by Authorizer #AuthorizerUser.FullName#.

                Details below:

                <ad:foreach collection="#ApprovedEntries#" var="entry" index="i">
                User: #entry.FullName# (#entry.Email#)
                Date: #entry.DateForApproval#
                Original Total Hours: #entry.OriginalTotalHours# hrs
                Final Total Hours: #entry.NewTotalHours# hrs

                Submitted entries:
                <ad:foreach collection="#entry.CheckIns#" var="checkin" index="j">
                - Time: #checkin.TimeForApproval#
                - Customer: #checkin.Customer#
                - Site: #checkin.Site#
                - Ticket: #checkin.Tickets#
                - Reason: #checkin.Reason#
                - Comment: #checkin.Comment#
                </ad:foreach>

                ---
                </ad:foreach>

                If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to afterhours@helpdesk.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.

                The SyteRa Team
                1-800-555-0199')
                END
                GO
                """);
        }

        /// <summary>
        /// Has no statements, so migrating down past this version leaves all the template rows in
        /// UserSettings. Because Up only inserts missing rows, running Up again afterwards adds
        /// nothing that is already there, and any values edited in the meantime are left unchanged.
        /// </summary>
        public override void Down()
        {
        }
    }
}
