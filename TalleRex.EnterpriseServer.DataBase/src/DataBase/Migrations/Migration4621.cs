/*
 * Replaces the HTML and plain-text bodies of user 1's DailyChangeRequestApprovalEmail setting with
 * templates that group pending time changes by employee. Each pending date shows its original and
 * new total hours and a Review link. The HTML is built in a variable and written by one UPDATE,
 * and a second UPDATE writes the TextBody property. Both updates only change existing rows, so
 * when user 1 has no such setting nothing is written.
 */
using FluentMigrator;
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Both templates nest two ad:foreach loops. The outer one, over #DailyEntries#, emits one
    /// block per employee, and the inner one, over that employee's Dates, emits one row per pending
    /// date. For example, two employees with three pending dates and one pending date give two
    /// UserBlock divs, whose tables hold three rows and one row.
    /// </summary>
    [Migration(4621, "[#13315] Update Daily Change Request Approval Email template to consolidate by employee with multiple dates")]
    public class Migration4621 : Migration
    {
        /// <summary>
        /// Any single quote added to the template text must be doubled to stay inside the T-SQL
        /// literal. The N prefix keeps the arrow characters in the HTML body as Unicode, while the
        /// text body uses an ASCII arrow instead. Neither update checks the current value, so a
        /// template that was edited for user 1 is overwritten as well.
        /// </summary>
        public override void Up()
        {
            // CSS colours use a doubled hash, since a single hash marks template placeholders such
            // as #User.FirstName#. Quotes are doubled for the C# verbatim string.
            Execute.Sql(@"DECLARE @DailyChangeRequestHtmlBody nvarchar(max)

Set @DailyChangeRequestHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Daily Change Request Approval</title>
    <style type=""text/css"">
		.Summary { background-color: ##ffffff; padding: 5px; font-family: Tahoma; font-size: 9pt; }
		.Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
		.Summary A { color: ##0153A4; }
		.Summary H2 { font-size: 1.3em; color: ##1F4978; } 
		.Summary TABLE { border: solid 1px ##e5e5e5; border-collapse: collapse; width: 100%; }
		.Summary TH,
		.Summary TD.Label { padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: solid 1px ##e5e5e5; }
		.Summary TD { padding: 8px; font-size: 9pt; border: solid 1px ##e5e5e5; }
		.Summary TR:nth-child(even) { background-color: ##f9f9f9; }
		.UserBlock { margin-bottom: 30px; padding: 15px; border: 1px solid ##e5e5e5; background-color: ##fafafa; border-radius: 5px; }
		.UserHeader { font-size: 12pt; color: ##1F4978; margin-bottom: 15px; border-bottom: 1px solid ##e5e5e5; padding-bottom: 10px; }
		.DateRow { background-color: ##f0f7ff; padding: 10px; margin: 10px 0; border-left: 4px solid ##0153A4; display: flex; flex-wrap: wrap; align-items: center; }
		.DateInfo { flex: 1; min-width: 200px; }
		.HoursInfo { flex: 1; min-width: 150px; }
		.ActionLink { flex: 0 0 auto; }
		.ActionLink a { background-color: ##0153A4; color: ##ffffff !important; padding: 8px 15px; text-decoration: none; border-radius: 4px; display: inline-block; }
		.ActionLink a:hover { background-color: ##013d7a; }
		.DetailsSection { margin-top: 10px; padding: 10px; background-color: ##ffffff; border: 1px solid ##e5e5e5; }
		.DetailsToggle { cursor: pointer; color: ##0153A4; font-size: 8pt; margin-top: 5px; }
    </style>
</head>
<body>
    <div class=""Summary"">
		<p>Hello #User.FirstName#!</p>
		
		<p>The following users have submitted time entry changes that require your approval. Each user is listed with their pending dates.</p>
		
		<ad:foreach collection=""#DailyEntries#"" var=""dailyEntry"" index=""i"">
		<div class=""UserBlock"">
			<div class=""UserHeader"">
				<strong>#dailyEntry.FullName#</strong> (#dailyEntry.Email#)
			</div>
			
			<p style=""margin-bottom: 10px;""><strong>Pending Approvals:</strong></p>
			
			<table>
				<thead>
					<tr>
						<th style=""width: 120px;"">Date</th>
						<th style=""width: 150px;"">Hours (From → To)</th>
						<th style=""width: 120px;"">Action</th>
					</tr>
				</thead>
				<tbody>
					<ad:foreach collection=""#dailyEntry.Dates#"" var=""dateEntry"" index=""d"">
					<tr>
						<td>#dateEntry.DateForApproval#</td>
						<td>#dateEntry.OriginalTotalHours# hrs → #dateEntry.NewTotalHours# hrs</td>
						<td><a href=""#dateEntry.LinkToApproveTime#"" style=""background-color: ##0153A4; color: ##ffffff; padding: 5px 10px; text-decoration: none; border-radius: 3px;"">Review</a></td>
					</tr>
					</ad:foreach>
				</tbody>
			</table>
		</div>
		</ad:foreach>

		<p style=""margin-top: 20px; font-size: 8pt; color: ##666;"">
			If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to support@helpdesk.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing Example Services.
		</p>

		<p style=""margin-top: 20px; font-weight: bold;"">
			The Example Services Team<br/>
			1-800-555-0199
		</p>
    </div>
</body>
</html>';

UPDATE [dbo].[UserSettings] 
SET [PropertyValue] = @DailyChangeRequestHtmlBody 
WHERE [UserID] = 1 
  AND [SettingsName] = N'DailyChangeRequestApprovalEmail' 
  AND [PropertyName] = N'HtmlBody';

UPDATE [dbo].[UserSettings] 
SET [PropertyValue] = N'Daily Change Request Approval

Hello #User.FirstName#!

The following users have submitted time entry changes that require your approval:

<ad:foreach collection=""#DailyEntries#"" var=""dailyEntry"" index=""i"">
============================================================
User: #dailyEntry.FullName# (#dailyEntry.Email#)

Pending Approvals:
<ad:foreach collection=""#dailyEntry.Dates#"" var=""dateEntry"" index=""d"">
- Date: #dateEntry.DateForApproval#
  Hours: #dateEntry.OriginalTotalHours# hrs -> #dateEntry.NewTotalHours# hrs
  Link: #dateEntry.LinkToApproveTime#
</ad:foreach>

</ad:foreach>

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to support@helpdesk.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing Example Services.

The Example Services Team
1-800-555-0199'
WHERE [UserID] = 1 
  AND [SettingsName] = N'DailyChangeRequestApprovalEmail' 
  AND [PropertyName] = N'TextBody';");
        }

        /// <summary>
        /// Makes no changes, so the previous templates are not restored on rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
