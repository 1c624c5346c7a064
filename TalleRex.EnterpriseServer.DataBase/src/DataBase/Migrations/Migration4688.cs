/*
 * Replaces the HTML body of the bulk weekly overtime approval email sent to the authorizer. It
 * keeps the per-user loop but styles the check-in table through inline attributes on every header
 * and data cell. The style block has no table rules, so the table's borders, padding and fonts
 * come only from those inline attributes. Only the HtmlBody row of user 1 is updated, and the text
 * body of this setting is left as it was.
 */
using FluentMigrator;
using TalleRex.Providers.Base;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// This migration and 4687 write different SettingsName rows, so neither depends on the other's
    /// result.
    /// </summary>
    [Migration(4688, "[#13339] BulkWeeklyOvertimeApprovalEmailForAuthorizer: remove HR separator, add inline table styles for email client compatibility")]
    public class Migration4688 : Migration
    {
        /// <summary>
        /// Up is a single UPDATE of fixed text, so running it again writes the same value.
        /// </summary>
        public override void Up()
        {
            // IsApproved is read at message level, outside the entries loop, so every entry in one
            // email shows the same Approved or Rejected word. The template does no arithmetic. It
            // prints a fixed 40.00 hrs standard figure, and TotalHours and OvertimeHours arrive
            // already computed. The six header cells repeat one identical inline style and the six
            // data cells repeat another, so any style change has to be made in every copy.
            Execute.Sql(@"
DECLARE @HtmlBody nvarchar(max)

Set @HtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Bulk Weekly Overtime Approval</title>
    <style type=""text/css"">
		.Summary { background-color: ##ffffff; padding: 5px; }
		.Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
		.Summary A { color: ##0153A4; }
		.Summary { font-family: Tahoma; font-size: 9pt; }
		.Summary H2 { font-size: 1.3em; color: ##1F4978; }
		.SummaryBox { background-color: ##f0f0f0; padding: 10px; margin: 10px 0; border-left: 4px solid ##0153A4; }
		.StatusApproved { background-color: ##f0fff4; border-left-color: ##22c55e; }
		.StatusRejected { background-color: ##fef2f2; border-left-color: ##ef4444; }
    </style>
</head>
<body>
    <div class=""Summary"">
		<p>Hello #User.FirstName#!</p>

		<p>Multiple Weekly Overtime Requests were <ad:if test=""#IsApproved#""><strong>approved</strong><ad:else><strong>rejected</strong></ad:if> by Manager <strong>#ManagerUser.FullName#</strong>.</p>

		<p><strong>Details below:</strong></p>

		<ad:foreach collection=""#ApprovedOvertimeEntries#"" var=""entry"" index=""i"">
		<div style=""margin-bottom: 20px; padding: 10px; border: 1px solid ##e5e5e5;"">
			<p><strong>User:</strong> #entry.FullName# (#entry.Email#)</p>
			<p><strong>Workweek:</strong> #entry.WeekRange#</p>
			<p><strong>Standard Hours:</strong> 40.00 hrs</p>
			<p><strong>Total Check-In Hours:</strong> #entry.TotalHours# hrs</p>
			<p><strong><ad:if test=""#IsApproved#"">Approved<ad:else>Rejected</ad:if> Overtime:</strong> #entry.OvertimeHours# hrs</p>

			<p><strong>Overtime entries:</strong></p>
			<table style=""border-collapse: collapse; width: 100%;"">
				<thead>
					<tr>
						<th style=""padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: 1px solid ##e5e5e5; text-align: left;"">Time</th>
						<th style=""padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: 1px solid ##e5e5e5; text-align: left;"">Customer</th>
						<th style=""padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: 1px solid ##e5e5e5; text-align: left;"">Site</th>
						<th style=""padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: 1px solid ##e5e5e5; text-align: left;"">Ticket</th>
						<th style=""padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: 1px solid ##e5e5e5; text-align: left;"">Reason</th>
						<th style=""padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: 1px solid ##e5e5e5; text-align: left;"">Comment</th>
					</tr>
				</thead>
				<tbody>
					<ad:foreach collection=""#entry.CheckIns#"" var=""checkin"" index=""j"">
					<tr>
						<td style=""padding: 8px; font-size: 9pt; border: 1px solid ##e5e5e5;"">#checkin.TimeForApproval#</td>
						<td style=""padding: 8px; font-size: 9pt; border: 1px solid ##e5e5e5;"">#checkin.Customer#</td>
						<td style=""padding: 8px; font-size: 9pt; border: 1px solid ##e5e5e5;"">#checkin.Site#</td>
						<td style=""padding: 8px; font-size: 9pt; border: 1px solid ##e5e5e5;"">#checkin.Tickets#</td>
						<td style=""padding: 8px; font-size: 9pt; border: 1px solid ##e5e5e5;"">#checkin.Reason#</td>
						<td style=""padding: 8px; font-size: 9pt; border: 1px solid ##e5e5e5;"">#checkin.Comment#</td>
					</tr>
					</ad:foreach>
				</tbody>
			</table>
		</div>
		</ad:foreach>

		<p style=""margin-top: 20px; font-size: 8pt; color: ##666;"">
			If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-010-0199 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to ebox@sytera.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.
		</p>

		<p style=""margin-top: 20px; font-weight: bold;"">
			The SyteRa Team<br/>
			1-800-555-0100
		</p>
    </div>
</body>
</html>';

UPDATE [dbo].[UserSettings]
SET [PropertyValue] = @HtmlBody
WHERE [UserID] = 1
    AND [SettingsName] = N'BulkWeeklyOvertimeApprovalEmailForAuthorizer'
    AND [PropertyName] = N'HtmlBody'
");
        }

        /// <summary>
        /// Down is empty, so a rollback leaves this HTML body in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
