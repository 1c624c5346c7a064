/*
 * Rewrites three properties of the existing NoCheckoutSummaryOverNHours template for user 1
 * (Subject, HtmlBody and TextBody) so the mail also shows #WorkMode# next to #HoursThreshold#.
 * Each change is an UPDATE, not an insert. If a row is missing, nothing is added and no error is
 * raised. If it exists, its current text is replaced, whether edited or not.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// TimeSheet Alert - Add WorkMode variable for Test 2
	/// Updates the NoCheckoutSummaryOverNHours email template to display the WorkMode filter used for the test
	/// </summary>
	[FluentMigrator.Migration(4573, "[#13047] Add WorkMode variable to NoCheckoutSummaryOverNHours mail template")]
	public class Migration4573 : FluentMigrator.Migration
	{
		/// <summary>
		/// Three separate scripts, one per property; each UPDATE touches only rows matching UserID
		/// 1, the template's SettingsName and one PropertyName.
		/// </summary>
		public override void Up()
		{
			// With a threshold of 8, the new subject reads "Users not checked out (≥ 8 hrs, "
			// followed by the work mode, a closing parenthesis, a dash and the run date. The N
			// prefix keeps the ≥ and dash characters intact in nvarchar.
			this.Execute.Sql(@"
UPDATE dbo.UserSettings 
SET PropertyValue = N'Users not checked out (≥ #HoursThreshold# hrs, #WorkMode#) – #RunDate#'
WHERE UserID = 1 
AND SettingsName = N'NoCheckoutSummaryOverNHours' 
AND PropertyName = N'Subject'
GO
");

			// Inside this N'...' literal each attribute is written with two single quotes, which
			// T-SQL stores as one, so the saved HTML uses single-quoted attributes. The doubled
			// double quotes on the ad:foreach line come from the C# verbatim string and end up as
			// plain double quotes. The table writes one row per item of #Users#. The variable is
			// declared, set and used in the same batch before GO, since it does not outlive the
			// batch.
			this.Execute.Sql(@"
DECLARE @NoCheckoutSummaryHtmlBody nvarchar(max)

Set @NoCheckoutSummaryHtmlBody = N'<html xmlns=''http://www.w3.org/1999/xhtml''>
<head>
    <title>Users Not Checked Out Report</title>
    <style type=''text/css''>
		.Summary { background-color: ##ffffff; padding: 5px; }
		.Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
        .Summary A { color: ##0153A4; }
        .Summary { font-family: Tahoma; font-size: 9pt; }
        .Summary H1 { font-size: 1.7em; color: ##1F4978; border-bottom: dotted 3px ##efefef; }
        .Summary H2 { font-size: 1.3em; color: ##1F4978; } 
        .Summary TABLE { border: solid 1px ##e5e5e5; border-collapse: collapse; width: 100%; }
        .Summary TH,
        .Summary TD.Label { padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: solid 1px ##e5e5e5; }
        .Summary TD { padding: 8px; font-size: 9pt; border: solid 1px ##e5e5e5; }
        .Summary TR:nth-child(even) { background-color: ##f9f9f9; }
    </style>
</head>
<body>
    <div class=''Summary''>
		<h2>Users Not Checked Out Report</h2>
		
		<p>The following users have been checked in for ≥ <strong>#HoursThreshold#</strong> hours and have not checked out:</p>
		<p><strong>Work Mode Filter:</strong> #WorkMode#</p>
		
		<table>
			<thead>
				<tr>
					<th>Name</th>
					<th>Email</th>
					<th>Check-In Time</th>
					<th>Hours Checked In</th>
				</tr>
			</thead>
			<tbody>
				<ad:foreach collection=""#Users#"" var=""User"" index=""i"">
				<tr>
					<td>#User.FullName#</td>
					<td>#User.Email#</td>
					<td>#User.CheckInTime#</td>
					<td>#User.HoursCheckedIn#</td>
				</tr>
				</ad:foreach>
			</tbody>
		</table>

		<p>
			This is an automated summary sent by the scheduled task at <strong>#RunDateTime#</strong>.
		</p>
    </div>
</body>
</html>';

UPDATE dbo.UserSettings 
SET PropertyValue = @NoCheckoutSummaryHtmlBody
WHERE UserID = 1 
AND SettingsName = N'NoCheckoutSummaryOverNHours' 
AND PropertyName = N'HtmlBody'
GO
");

			// The text body mirrors the HTML table: one entry per item of #Users#, giving name and
			// email, then the check-in time and hours on indented lines, then a blank line. The
			// Work Mode Filter line sits right under the threshold sentence, as in the HTML.
			this.Execute.Sql(@"
DECLARE @NoCheckoutSummaryTextBody nvarchar(max)

Set @NoCheckoutSummaryTextBody = N'Users Not Checked Out Report

The following users have been checked in for ≥ #HoursThreshold# hours and have not checked out:
Work Mode Filter: #WorkMode#

<ad:foreach collection=""#Users#"" var=""User"" index=""i"">
- #User.FullName# (#User.Email#)
  Check-in time: #User.CheckInTime#
  Hours checked in: #User.HoursCheckedIn#

</ad:foreach>

This is an automated summary sent by the scheduled task at #RunDateTime#.';

UPDATE dbo.UserSettings 
SET PropertyValue = @NoCheckoutSummaryTextBody
WHERE UserID = 1 
AND SettingsName = N'NoCheckoutSummaryOverNHours' 
AND PropertyName = N'TextBody'
GO
");
		}

		public override void Down()
		{
		}
	}
}
