/*
 * Overwrites the stored HtmlBody of two daily change request approval email templates held in
 * UserSettings for user 1: one sent to the person who submitted the time entries and one sent to
 * the authorizer. Both bodies share the same styles, summary box and entry table, and differ only
 * in their opening sentence. The two updates touch separate rows, so their order does not matter.
 * An UPDATE whose WHERE matches no row changes nothing and inserts nothing, so a database without
 * these settings rows is left as it was.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// FluentMigrator runs migrations in order of this number, so 4632 is applied after 4631, and
	/// the description is recorded with the version once it has run.
	/// </summary>
	[Migration(4632, "[#13315] Fix Daily Change Request Approval Email templates syntax")]
    public class Migration4632 : Migration
    {
        /// <summary>
        /// Each Execute.Sql call queues one statement, and the queued statements run in the order
        /// written when the migration is applied.
        /// </summary>
        public override void Up()
        {
            // Quotes go through two escapings here: in the C# verbatim string a doubled double
            // quote becomes one, and inside the SQL literal a doubled apostrophe becomes one, so
            // class=""Summary"" is stored as class="Summary" and test=''#IsApproved#'' as
            // test='#IsApproved#', which can sit inside the double-quoted class attribute. Colour
            // codes are written as ##, while single # pairs wrap placeholders such as
            // #User.FirstName#. The ad:if on #IsApproved# picks both the approved or rejected word
            // and the StatusApproved or StatusRejected class, whose CSS rules recolour the box;
            // ad:foreach emits one table row per item of #DayEntry.CheckIns#.
            Execute.Sql(@"UPDATE [dbo].[UserSettings]
SET [PropertyValue] = N'<html xmlns=""""http://www.w3.org/1999/xhtml"""">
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
		
		<div class=""SummaryBox <ad:if test=''#IsApproved#''>StatusApproved<ad:else>StatusRejected</ad:if>"">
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
			If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-010-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to ebox@helpdesk.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.
		</p>

		<p style=""margin-top: 20px; font-weight: bold;"">
			The SyteRa Team<br/>
			1-800-555-0199
		</p>
    </div>
</body>
</html>'
WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForUser' AND [PropertyName] = N'HtmlBody'");

            // This body goes to the authorizer rather than the requester: its opening names the
            // requester through #RequestUser.FullName# and #RequestUser.Email# and the approver
            // through #AuthorizerUser.FullName#. The rest of the body matches the first update,
            // and only the row whose SettingsName ends in ForAuthorizer is changed.
            Execute.Sql(@"UPDATE [dbo].[UserSettings]
SET [PropertyValue] = N'<html xmlns=""""http://www.w3.org/1999/xhtml"""">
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
		
		<div class=""SummaryBox <ad:if test=''#IsApproved#''>StatusApproved<ad:else>StatusRejected</ad:if>"">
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
			If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-010-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to ebox@helpdesk.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.
		</p>

		<p style=""margin-top: 20px; font-weight: bold;"">
			The SyteRa Team<br/>
			1-800-555-0199
		</p>
    </div>
</body>
</html>'
WHERE [UserID] = 1 AND [SettingsName] = N'DailyChangeRequestApprovalEmailForAuthorizer' AND [PropertyName] = N'HtmlBody'");
        }

        public override void Down()
        {
        }
    }
}
