/*
 * Replaces the stored HTML body of the BulkWeeklyOvertimeApprovalEmailForAuthorizer email template
 * in UserSettings for UserID 1. The new template loops over the approved overtime entries. For
 * each one it shows the user's week, hours and a table of check-ins, and it ends every entry with
 * a horizontal rule. Up runs the whole replacement as one SQL script.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Add HR separator between users in BulkWeeklyOvertimeApprovalEmailForAuthorizer HTML template.
    /// </summary>
    [Migration(4685, "[#13339] Add HR separator between users in BulkWeeklyOvertimeApprovalEmailForAuthorizer HTML template")]
    public class Migration4685 : Migration
    {
        /// <summary>
        /// Placeholders are wrapped in single # marks, such as #entry.Email#, while literal hash
        /// signs in CSS colors are written as ##. New colors and text should keep that pattern.
        /// </summary>
        public override void Up()
        {
            // The UPDATE changes only a matching row; if none exists, nothing is inserted and no
            // error is raised, and running it again just writes the same text. Inside the N'...'
            // literal an apostrophe would have to be doubled, and each quotation mark is written
            // as a pair because of the C# verbatim string. The hr sits inside the outer foreach
            // after each EntryBlock, so three entries give three rules, the last one included.
            // #IsApproved# picks approved or rejected both in the opening line and in each entry's
            // overtime label, and the 40.00 standard hours are fixed text.
            Execute.Sql(@"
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
		<hr style=""border: none; border-top: 1px solid ##e5e5e5; margin: 10px 0;"" />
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
SET [PropertyValue] = @BulkWeeklyOvertimeApprovalForAuthorizerHtmlBody
WHERE [UserID] = 1
    AND [SettingsName] = N'BulkWeeklyOvertimeApprovalEmailForAuthorizer'
    AND [PropertyName] = N'HtmlBody'
");
        }

        /// <summary>
        /// Down is empty, so a rollback keeps the new template text.
        /// </summary>
        public override void Down()
        {
        }
    }
}
