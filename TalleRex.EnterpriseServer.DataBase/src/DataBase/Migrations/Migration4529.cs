/*
 * Seeds the NoCheckoutSummaryOverNHours mail template as UserSettings rows of user 1, one row per
 * property. It then removes the CC_RECIPIENTS parameter from the
 * SCHEDULE_TASK_USERS_CHECKED_IN_OVER_8_HOURS task. The seven plain properties, the HTML body and
 * the text body are each inserted only when no row with that SettingsName and PropertyName exists,
 * so a rerun keeps values already stored. The two deletions run last and match nothing once the
 * parameter is gone.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4529, "[#13047] Add No-Checkout Summary mail template and remove CC_RECIPIENTS parameter")]
    public class Migration4529 : Migration
    {
        /// <summary>
        /// Each Execute.Sql batch stands alone. The body batches declare their own variable so that
        /// the long text is built before its guarded insert.
        /// </summary>
        public override void Up()
        {
			// Inserts the plain properties: an empty CC, a sender address in From, EnableLetter
			// 'True', ResellerReport 'False', Priority 'Normal', an empty AipLabelId, and a
			// Subject carrying the #HoursThreshold# and #RunDate# placeholders. All values are
			// stored as strings. The N prefix on the Subject literal keeps non-ASCII characters
			// such as ≥ intact.
			Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'NoCheckoutSummaryOverNHours' AND [PropertyName] = N'CC')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'NoCheckoutSummaryOverNHours', N'CC', '');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'NoCheckoutSummaryOverNHours' AND [PropertyName] = N'From')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'NoCheckoutSummaryOverNHours', N'From', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'NoCheckoutSummaryOverNHours' AND [PropertyName] = N'EnableLetter')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'NoCheckoutSummaryOverNHours', N'EnableLetter', 'True');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'NoCheckoutSummaryOverNHours' AND [PropertyName] = N'ResellerReport')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'NoCheckoutSummaryOverNHours', N'ResellerReport', 'False');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'NoCheckoutSummaryOverNHours' AND [PropertyName] = N'Priority')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'NoCheckoutSummaryOverNHours', N'Priority', 'Normal');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'NoCheckoutSummaryOverNHours' AND [PropertyName] = N'AipLabelId')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'NoCheckoutSummaryOverNHours', N'AipLabelId', '');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'NoCheckoutSummaryOverNHours' AND [PropertyName] = N'Subject')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'NoCheckoutSummaryOverNHours', N'Subject', N'Users not checked out (≥ #HoursThreshold# hrs) – #RunDate#');
END
GO
");
            // Builds the HTML body in an nvarchar(max) variable before the guarded insert. Inside
            // the T-SQL literal each doubled single quote becomes one quote. Inside the C#
            // verbatim string each doubled double quote becomes one, so the stored markup has
            // plain quotes, while colour values keep their doubled # exactly as written. The
            // ad:foreach block over #Users# repeats one table row per user, filled from
            // #User.FullName#, #User.Email#, #User.CheckInTime# and #User.HoursCheckedIn#.
            Execute.Sql(@"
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

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'NoCheckoutSummaryOverNHours' AND [PropertyName]= N'HtmlBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'NoCheckoutSummaryOverNHours', N'HtmlBody', @NoCheckoutSummaryHtmlBody)
END
GO
");
            // Stores the plain-text body under PropertyName TextBody. It uses the same
            // placeholders and ad:foreach loop as the HTML body, giving each user a dash line with
            // name and email, followed by check-in time and hours.
            Execute.Sql(@"
DECLARE @NoCheckoutSummaryTextBody nvarchar(max)

Set @NoCheckoutSummaryTextBody = N'Users Not Checked Out Report

The following users have been checked in for ≥ #HoursThreshold# hours and have not checked out:

<ad:foreach collection=""#Users#"" var=""User"" index=""i"">
- #User.FullName# (#User.Email#)
  Check-in time: #User.CheckInTime#
  Hours checked in: #User.HoursCheckedIn#

</ad:foreach>

This is an automated summary sent by the scheduled task at #RunDateTime#.';

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'NoCheckoutSummaryOverNHours' AND [PropertyName]= N'TextBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'NoCheckoutSummaryOverNHours', N'TextBody', @NoCheckoutSummaryTextBody)
END
GO
");

            // Remove CC_RECIPIENTS parameter from ScheduleTaskParameters
            Execute.Sql(@"
IF EXISTS (SELECT * FROM dbo.ScheduleTaskParameters 
           WHERE TaskID = 'SCHEDULE_TASK_USERS_CHECKED_IN_OVER_8_HOURS' 
           AND ParameterID = 'CC_RECIPIENTS')
BEGIN
    DELETE FROM dbo.ScheduleTaskParameters 
    WHERE TaskID = 'SCHEDULE_TASK_USERS_CHECKED_IN_OVER_8_HOURS' 
    AND ParameterID = 'CC_RECIPIENTS'
END
GO
");
			// The previous batch removes the CC_RECIPIENTS definition from ScheduleTaskParameters.
			// This one removes stored values of that parameter from BackgroundTaskParameters for
			// every BackgroundTasks row of the same task, joining BackgroundTaskParameters.TaskID
			// to BackgroundTasks.ID. It has no existence check and deletes zero rows when none
			// match.
			Execute.Sql(@"
DELETE FROM dbo.BackgroundTaskParameters
WHERE Name = 'CC_RECIPIENTS'
AND TaskID IN (
    SELECT ID 
    FROM dbo.BackgroundTasks 
    WHERE TaskID = 'SCHEDULE_TASK_USERS_CHECKED_IN_OVER_8_HOURS'
)
");
        }

        public override void Down()
        {
        }
    }

    
}
