/*
 * Rewrites both stored bodies of the BulkChangeRequestApprovalEmailForAuthorizer email template in
 * UserSettings for UserID 1: the HTML body and the plain-text body. Each body loops over the
 * approved entries and prints the user's Username and email, the date, and the original and final
 * total hours. It then lists every check-in under that entry. The two UPDATE statements run in one
 * script, the HTML one first, and each touches only its own PropertyName row.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Fix BulkChangeRequestApprovalEmailForAuthorizer template:
    /// - Use #entry.Username# instead of #entry.FullName# (property does not exist on the bulk change request approval entry)
    /// - Use bulk template in SendDailyApprovalResultForAuthorizersAsync for consolidated notifications
    /// </summary>
    [Migration(4686, "[#13339] Fix BulkChangeRequestApprovalEmailForAuthorizer template: use entry.Username instead of entry.FullName; use bulk template in SendDailyApprovalResultForAuthorizersAsync for consolidated notifications")]
    public class Migration4686 : Migration
    {
        /// <summary>
        /// Both bodies read #entry.Username#, #entry.Email# and the same check-in fields, so a
        /// field changed in one body has to be changed in the other as well. Inside the T-SQL
        /// N'...' literals an apostrophe would need doubling, and quotation marks are paired for
        /// the C# verbatim string. CSS color hash signs are written as ##, while single # marks
        /// wrap placeholders.
        /// </summary>
        public override void Up()
        {
            // If no row matches a WHERE clause, that UPDATE changes nothing and raises no error,
            // and a rerun rewrites the same text. The @BulkChangeRequestForAuthorizerHtmlBody
            // variable feeds only the first UPDATE; the plain-text body is given inline. In the
            // text body, line breaks are part of the stored value. Each check-in prints six lines
            // starting with a dash, and each entry ends with ---, so an entry with two check-ins
            // yields twelve dash lines followed by ---. The HTML body instead closes each entry
            // with its EntryBlock div and adds no rule.
            Execute.Sql(@"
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
    <div class=""Summary"">
		<p>Hello #User.FirstName#!</p>

		<p>Multiple Change Requests were <ad:if test=""#IsApproved#""><strong>approved</strong><ad:else><strong>rejected</strong></ad:if> by Authorizer <strong>#AuthorizerUser.FullName#</strong>.</p>

		<p><strong>Details below:</strong></p>

		<ad:foreach collection=""#ApprovedEntries#"" var=""entry"" index=""i"">
		<div class=""EntryBlock"">
			<p><strong>User:</strong> #entry.Username# (#entry.Email#)</p>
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
			If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to oncall@brightline.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing Brightline IT.
		</p>

		<p style=""margin-top: 20px; font-weight: bold;"">
			The Brightline IT Team<br/>
			1-800-555-0199
		</p>
    </div>
</body>
</html>';

UPDATE [dbo].[UserSettings]
SET [PropertyValue] = @BulkChangeRequestForAuthorizerHtmlBody
WHERE [UserID] = 1
    AND [SettingsName] = N'BulkChangeRequestApprovalEmailForAuthorizer'
    AND [PropertyName] = N'HtmlBody'

UPDATE [dbo].[UserSettings]
SET [PropertyValue] = N'Bulk Change Request Approval

Hello #User.FirstName#!

Multiple Change Requests were <ad:if test=""#IsApproved#"">approved<ad:else>rejected</ad:if> by Authorizer #AuthorizerUser.FullName#.

Details below:

<ad:foreach collection=""#ApprovedEntries#"" var=""entry"" index=""i"">
User: #entry.Username# (#entry.Email#)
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

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to oncall@brightline.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing Brightline IT.

The Brightline IT Team
1-800-555-0199'
WHERE [UserID] = 1
    AND [SettingsName] = N'BulkChangeRequestApprovalEmailForAuthorizer'
    AND [PropertyName] = N'TextBody'
");
        }

        /// <summary>
        /// Down is empty, so a rollback keeps both new bodies.
        /// </summary>
        public override void Down()
        {
        }
    }
}
