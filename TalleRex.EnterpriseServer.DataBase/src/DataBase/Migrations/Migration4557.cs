/*
 * Rewrites the stored email templates for two weekly overtime notifications and seeds a third,
 * bulk template, all kept as UserSettings rows for UserID 1 and keyed by SettingsName and
 * PropertyName. Up sends three SQL scripts in order. The first two only UPDATE existing HtmlBody,
 * Subject and TextBody rows, so a database without those rows is left unchanged and gains none.
 * The third inserts each bulk-template row only when no row with that key exists, so a rerun adds
 * no duplicates and keeps values already edited. Each template prints 40.00 as fixed
 * standard-hours text and fills the rest from #Name# placeholders and ad:foreach/ad:if blocks.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{	
	/// <summary>
	/// Version 4557 fixes where this runs in the migration sequence. The runner records it once
	/// applied and then skips it, so later edits to this class never reach databases that have
	/// already run it.
	/// </summary>
	[Migration(4557, "[#13339] Update Weekly Overtime Approval Email templates with detailed time entry information and add Bulk template")]
	public class Migration4557 : Migration
	{
		/// <summary>
		/// Each script passes through two escaping layers. The C# verbatim string turns every
		/// doubled double quote into one. Inside the T-SQL N'...' literals, every doubled single
		/// quote becomes one, so user''s is stored as user's and test=''#IsApproved#'' as
		/// test='#IsApproved#'. GO ends a batch, and a DECLAREd variable exists only within its
		/// batch. That is why each body variable is set and used before the next GO; a GO placed
		/// between the Set and its UPDATE or INSERT would leave the variable undeclared.
		/// </summary>
		public override void Up()
		{
			// Update Weekly Overtime Approval Request Notification for Manager template
			Execute.Sql(@"
-- !!! Update Weekly Overtime Approval Request Notification for Manager template !!!

DECLARE @WeeklyOvertimeApprovalRequestHtmlBody nvarchar(max)

Set @WeeklyOvertimeApprovalRequestHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Weekly Overtime Approval Required</title>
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
    <div class=""Summary"">
		<p>Hello #User.FirstName#!</p>
		
		<p>The following users have exceeded 40 work hours during this workweek and require your approval for overtime:</p>
		
		<ad:foreach collection=""#WeeklyOvertimeEntries#"" var=""overtimeEntry"" index=""i"">
		<div class=""UserBlock"">
			<h3>#overtimeEntry.FullName# (#overtimeEntry.Email#)</h3>
			
			<div class=""SummaryBox"">
				<p><strong>Workweek:</strong> #overtimeEntry.WeekRange#</p>
				<p><strong>Standard Hours:</strong> 40.00 hrs</p>
				<p><strong>Total Check-In Hours:</strong> #overtimeEntry.TotalHours# hrs</p>
				<p><strong>Overtime to Approve:</strong> #overtimeEntry.OvertimeHours# hrs</p>
			</div>
			
			<p><strong>Summary of overtime entries:</strong></p>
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
					<ad:foreach collection=""#overtimeEntry.CheckIns#"" var=""checkin"" index=""j"">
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
				<strong>Please use the following link to approve or decline this user''s overtime:</strong><br/>
				<a href=""#overtimeEntry.LinkToApproveTime#"">#overtimeEntry.LinkToApproveTime#</a>
			</p>
		</div>
		</ad:foreach>

		<p style=""margin-top: 20px; font-size: 8pt; color: ##666;"">
			If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to help@exampleco.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing ExampleCo.
		</p>

		<p style=""margin-top: 20px; font-weight: bold;"">
			The ExampleCo Team<br/>
			1-800-555-0199
		</p>
    </div>
</body>
</html>';

UPDATE [dbo].[UserSettings] 
SET [PropertyValue] = @WeeklyOvertimeApprovalRequestHtmlBody
WHERE [UserID] = 1 
    AND [SettingsName] = N'WeeklyOvertimeApprovalRequest' 
    AND [PropertyName] = N'HtmlBody'
GO

UPDATE [dbo].[UserSettings] 
SET [PropertyValue] = N'Weekly Overtime Approval Required'
WHERE [UserID] = 1 
    AND [SettingsName] = N'WeeklyOvertimeApprovalRequest' 
    AND [PropertyName] = N'Subject'
GO

UPDATE [dbo].[UserSettings] 
SET [PropertyValue] = N'Hello #User.FirstName#!

The following users have exceeded 40 work hours during this workweek and require your approval for overtime:

<ad:foreach collection=""#WeeklyOvertimeEntries#"" var=""overtimeEntry"" index=""i"">
============================================================
User: #overtimeEntry.FullName# (#overtimeEntry.Email#)
Workweek: #overtimeEntry.WeekRange#
Standard Hours: 40.00 hrs
Total Check-In Hours: #overtimeEntry.TotalHours# hrs
Overtime to Approve: #overtimeEntry.OvertimeHours# hrs

Summary of overtime entries:

<ad:foreach collection=""#overtimeEntry.CheckIns#"" var=""checkin"" index=""j"">
- Time: #checkin.TimeForApproval#
- Customer: #checkin.Customer#
- Site: #checkin.Site#
- Ticket: #checkin.Tickets#
- Reason: #checkin.Reason#
- Comment: #checkin.Comment#
---
</ad:foreach>

Please use the following link to approve or decline this user''s overtime:
#overtimeEntry.LinkToApproveTime#

</ad:foreach>

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to help@exampleco.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing ExampleCo.

The ExampleCo Team
1-800-555-0199'
WHERE [UserID] = 1 
    AND [SettingsName] = N'WeeklyOvertimeApprovalRequest' 
    AND [PropertyName] = N'TextBody'
GO
");

			// Update Weekly Overtime Approval Notification Summary for Authorizers template
			Execute.Sql(@"
-- !!! Update Weekly Overtime Approval Notification Summary for Authorizers template !!!

DECLARE @WeeklyOvertimeApprovalSummaryHtmlBody nvarchar(max)

Set @WeeklyOvertimeApprovalSummaryHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Weekly Overtime Approval Status</title>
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
    <div class=""Summary"">
		<p>Hello #User.FirstName#!</p>
		
		<p>An overtime request for user <strong>#RequestUser.FullName#</strong> (#RequestUser.Email#) has been <ad:if test=""#IsApproved#""><strong>approved</strong><ad:else><strong>rejected</strong></ad:if> by Manager <strong>#ManagerUser.FullName#</strong>.</p>
		
		<div class=""SummaryBox <ad:if test=''#IsApproved#''>StatusApproved<ad:else>StatusRejected</ad:if>"">
			<p><strong>Workweek:</strong> #OTApproval.WeekRange#</p>
			<p><strong>Standard Hours:</strong> 40.00 hrs</p>
			<p><strong>Total Check-In Hours:</strong> #OTApproval.TotalHours# hrs</p>
			<p><strong><ad:if test=""#IsApproved#"">Approved<ad:else>Rejected</ad:if> Overtime:</strong> #OTApproval.OTHoursOverThreshold# hrs</p>
		</div>
		
		<p><strong>Summary of overtime entries:</strong></p>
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
			If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to help@exampleco.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing ExampleCo.
		</p>

		<p style=""margin-top: 20px; font-weight: bold;"">
			The ExampleCo Team<br/>
			1-800-555-0199
		</p>
    </div>
</body>
</html>';

UPDATE [dbo].[UserSettings] 
SET [PropertyValue] = @WeeklyOvertimeApprovalSummaryHtmlBody
WHERE [UserID] = 1 
    AND [SettingsName] = N'WeeklyOvertimeApprovalSummary' 
    AND [PropertyName] = N'HtmlBody'
GO

UPDATE [dbo].[UserSettings] 
SET [PropertyValue] = N'Weekly Overtime Request – #RequestUser.FullName# – #OTApproval.WeekRange# – <ad:if test=""#IsApproved#"">Approved<ad:else>Rejected</ad:if>'
WHERE [UserID] = 1 
    AND [SettingsName] = N'WeeklyOvertimeApprovalSummary' 
    AND [PropertyName] = N'Subject'
GO

UPDATE [dbo].[UserSettings] 
SET [PropertyValue] = N'Hello #User.FirstName#!

An overtime request for user #RequestUser.FullName# (#RequestUser.Email#) has been <ad:if test=""#IsApproved#"">approved<ad:else>rejected</ad:if> by Manager #ManagerUser.FullName#.

Workweek: #OTApproval.WeekRange#
Standard Hours: 40.00 hrs
Total Check-In Hours: #OTApproval.TotalHours# hrs
<ad:if test=""#IsApproved#"">Approved<ad:else>Rejected</ad:if> Overtime: #OTApproval.OTHoursOverThreshold# hrs

Summary of overtime entries:

<ad:foreach collection=""#DayEntry.CheckIns#"" var=""entry"" index=""i"">
- Time: #entry.TimeForApproval#
- Customer: #entry.Customer#
- Site: #entry.Site#
- Ticket: #entry.Tickets#
- Reason: #entry.Reason#
- Comment: #entry.Comment#

</ad:foreach>

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to help@exampleco.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing ExampleCo.

The ExampleCo Team
1-800-555-0199'
WHERE [UserID] = 1 
    AND [SettingsName] = N'WeeklyOvertimeApprovalSummary' 
    AND [PropertyName] = N'TextBody'
GO
");

			// Add settings for the Bulk Weekly Overtime Approval Email For Authorizer template
			Execute.Sql(@"
-- !!! Settings for the Bulk Weekly Overtime Approval Email For Authorizer template !!!

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'BulkWeeklyOvertimeApprovalEmailForAuthorizer' AND [PropertyName] = N'CC')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'BulkWeeklyOvertimeApprovalEmailForAuthorizer', N'CC', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'BulkWeeklyOvertimeApprovalEmailForAuthorizer' AND [PropertyName] = N'From')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'BulkWeeklyOvertimeApprovalEmailForAuthorizer', N'From', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'BulkWeeklyOvertimeApprovalEmailForAuthorizer' AND [PropertyName] = N'EnableLetter')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'BulkWeeklyOvertimeApprovalEmailForAuthorizer', N'EnableLetter', 'True');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'BulkWeeklyOvertimeApprovalEmailForAuthorizer' AND [PropertyName] = N'Priority')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'BulkWeeklyOvertimeApprovalEmailForAuthorizer', N'Priority', 'Normal');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'BulkWeeklyOvertimeApprovalEmailForAuthorizer' AND [PropertyName] = N'AipLabelId')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'BulkWeeklyOvertimeApprovalEmailForAuthorizer', N'AipLabelId', '');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'BulkWeeklyOvertimeApprovalEmailForAuthorizer' AND [PropertyName] = N'Subject')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'BulkWeeklyOvertimeApprovalEmailForAuthorizer', N'Subject', N'Bulk Weekly Overtime Request – <ad:if test=""#IsApproved#"">Approved<ad:else>Rejected</ad:if> by #ManagerUser.FullName#');
END
GO

DECLARE @BulkWeeklyOvertimeApprovalForAuthorizerHtmlBody nvarchar(max)

Set @BulkWeeklyOvertimeApprovalForAuthorizerHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Bulk Weekly Overtime Approval</title>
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
    <div class=""Summary"">
		<p>Hello #User.FirstName#!</p>
		
		<p>Multiple Weekly Overtime Requests were <ad:if test=""#IsApproved#""><strong>approved</strong><ad:else><strong>rejected</strong></ad:if> by Manager <strong>#ManagerUser.FullName#</strong>.</p>
		
		<p><strong>Details below:</strong></p>
		
		<ad:foreach collection=""#ApprovedOvertimeEntries#"" var=""entry"" index=""i"">
		<div class=""EntryBlock"">
			<p><strong>User:</strong> #entry.FullName# (#entry.Email#)</p>
			<p><strong>Workweek:</strong> #entry.WeekRange#</p>
			<p><strong>Standard Hours:</strong> 40.00 hrs</p>
			<p><strong>Total Check-In Hours:</strong> #entry.TotalHours# hrs</p>
			<p><strong><ad:if test=""#IsApproved#"">Approved<ad:else>Rejected</ad:if> Overtime:</strong> #entry.OvertimeHours# hrs</p>
			
			<p><strong>Overtime entries:</strong></p>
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
			If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to help@exampleco.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing ExampleCo.
		</p>

		<p style=""margin-top: 20px; font-weight: bold;"">
			The ExampleCo Team<br/>
			1-800-555-0199
		</p>
    </div>
</body>
</html>';

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'BulkWeeklyOvertimeApprovalEmailForAuthorizer' AND [PropertyName]= N'HtmlBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'BulkWeeklyOvertimeApprovalEmailForAuthorizer', N'HtmlBody', @BulkWeeklyOvertimeApprovalForAuthorizerHtmlBody)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'BulkWeeklyOvertimeApprovalEmailForAuthorizer' AND [PropertyName]= N'TextBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'BulkWeeklyOvertimeApprovalEmailForAuthorizer', N'TextBody', N'Bulk Weekly Overtime Approval

Hello #User.FirstName#!

Multiple Weekly Overtime Requests were <ad:if test=""#IsApproved#"">approved<ad:else>rejected</ad:if> by Manager #ManagerUser.FullName#.

Details below:

<ad:foreach collection=""#ApprovedOvertimeEntries#"" var=""entry"" index=""i"">
User: #entry.FullName# (#entry.Email#)
Workweek: #entry.WeekRange#
Standard Hours: 40.00 hrs
Total Check-In Hours: #entry.TotalHours# hrs
<ad:if test=""#IsApproved#"">Approved<ad:else>Rejected</ad:if> Overtime: #entry.OvertimeHours# hrs

Overtime entries:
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

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to help@exampleco.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing ExampleCo.

The ExampleCo Team
1-800-555-0199')
END
GO
");
		}

		/// <summary>
		/// Rolling back past this version raises NotSupportedException. The template text
		/// overwritten by the UPDATEs is not saved anywhere here, so it could not be restored, and
		/// the inserted bulk rows stay in place.
		/// </summary>
		public override void Down()
		{
			// A rollback that reaches this version fails at this point instead of continuing to
			// older migrations.
			throw new System.NotSupportedException();
		}
	}
}
