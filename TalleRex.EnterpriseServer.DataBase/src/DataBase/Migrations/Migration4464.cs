/*
 * Stores the HTML and plain-text bodies of the reviewed multiple-time-entry-requests email as two
 * UserSettings rows for UserID 1 under SettingsName MultipleTimeEntryRequestsNotification, one
 * with PropertyName HtmlBody and one with TextBody. Up sends a single SQL batch that first
 * declares both bodies as nvarchar(MAX) variables. It then writes each row with an IF EXISTS
 * UPDATE / ELSE INSERT, so running it again overwrites the templates rather than adding duplicate
 * rows. The #name# placeholders and the ad:if and ad:foreach blocks are saved as plain text and
 * are interpreted only by whatever later renders these settings.
 */
using FluentMigrator;
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records each applied
    /// version. This number must therefore stay unique and keep the template write after the
    /// earlier migrations.
    /// </summary>
    [Migration(4464, "#13183: [Check In] Add Summary Email When Approving Multiple Check-In Entries Template")]
    public class Migration4464 : FluentMigrator.Migration
    {
        /// <summary>
        /// Both upserts key on the same three columns, UserID, SettingsName and PropertyName. If
        /// several rows already matched that key, the UPDATE would set all of them and no insert
        /// would happen.
        /// </summary>
        public override void Up()
        {
            // Inside the C# verbatim string, each doubled double quote becomes one double quote in
            // the SQL. The N'...' literals, however, end at the first single quote, so any
            // apostrophe added to the template text must be written as two single quotes.
            Execute.Sql(@"
DECLARE @HtmlBody nvarchar(MAX) = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Multiple Time Entry Requests - Reviewed</title>
    <style type=""text/css"">
        .Summary { background-color: ##ffffff; padding: 5px; font-family: Tahoma; font-size: 9pt; }
        .Summary .Header { padding: 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
        .Summary H1 { font-size: 1.7em; color: ##1F4978; border-bottom: dotted 3px ##efefef; }
        .Summary H2 { font-size: 1.3em; color: ##1F4978; }
        .Summary TABLE { border: solid 1px ##e5e5e5; border-collapse: collapse; width: 100%; }
        .Summary TH, .Summary TD.Label { padding: 5px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; }
        .Summary TD { padding: 8px; font-size: 9pt; }
        .Summary UL LI { font-size: 1.1em; font-weight: bold; }
        .Summary UL UL LI { font-size: 0.9em; font-weight: normal; }
    </style>
</head>
<body>
   <div>
	<h2>Multiple Time Entry Requests</h2>
	<div>Hello #User.FirstName#,</div>
	<div>&nbsp;</div>
	<div>
		Multiple Time Entry Requests were reviewed by the following authorizer: #AuthorizerUser.FullName#
	</div>
	<div>&nbsp;</div>
	<div>Here are the details:</div>
	<div>
		<ad:if test=""#IsApproved#"">
		The following Time Entry Requests have been approved.
		<ad:else>
		The following Time Entry Requests have been rejected.
		</ad:if>
	</div>
	<div>&nbsp;</div>

	<div>
		<ad:foreach collection=""#ApprovedEntries#"" var=""entry"" index=""i"">
		<div>
			<strong>Time Entry Request for user #entry.Username# (#entry.Email#)</strong><br />
			Date Time Entry: #entry.DateForApproval#<br />
			Time Entry: #entry.TimeForApproval#<br />
			CheckIn Customer: #entry.Customer#<br />
			CheckIn Site: #entry.Site#<br />
			CheckIn Tickets: #entry.Tickets#<br />
			CheckIn Reason: #entry.Reason#<br />
			CheckIn Comment: #entry.Comment#
		</div>
		<div>&nbsp;</div>
		</ad:foreach>
	</div>	

	<div>
		If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-010-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to support@helpdesk.example and our on-call team will respond as soon as possible.
	</div>
	<div>&nbsp;</div>
	<div>
		The SyteRa Team<br />
		1-800-555-0199
	</div>
</div>
</body>
</html>';

DECLARE @TextBody nvarchar(MAX) = N'Multiple Time Entry Requests

Hello #User.FirstName#,

Multiple Time Entry Requests were reviewed by the following authorizer: #AuthorizerUser.FullName#

Here are the details:
<ad:if test=""#IsApproved#"">
The following Time Entry Requests have been approved.
<ad:else>
The following Time Entry Requests have been rejected.
</ad:if>

<ad:foreach collection=""#ApprovedEntries#"" var=""entry"" index=""i"">
Time Entry Request for user #entry.Username# (#entry.Email#)

Date Time Entry: #entry.DateForApproval#
Time Entry: #entry.TimeForApproval#
CheckIn Customer: #entry.Customer#
CheckIn Site: #entry.Site#
CheckIn Tickets: #entry.Tickets#
CheckIn Reason: #entry.Reason#
CheckIn Comment: #entry.Comment#

</ad:foreach>

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-010-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to support@helpdesk.example and our on-call team will respond as soon as possible.

The SyteRa Team  
1-800-555-0199';

IF EXISTS (SELECT 1 FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'MultipleTimeEntryRequestsNotification' AND [PropertyName] = N'HtmlBody')
BEGIN
    UPDATE [dbo].[UserSettings]
    SET [PropertyValue] = @HtmlBody
    WHERE [UserID] = 1 AND [SettingsName] = N'MultipleTimeEntryRequestsNotification' AND [PropertyName] = N'HtmlBody';
END
ELSE
BEGIN
    INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
    VALUES (1, N'MultipleTimeEntryRequestsNotification', N'HtmlBody', @HtmlBody);
END;

IF EXISTS (SELECT 1 FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'MultipleTimeEntryRequestsNotification' AND [PropertyName] = N'TextBody')
BEGIN
    UPDATE [dbo].[UserSettings]
    SET [PropertyValue] = @TextBody
    WHERE [UserID] = 1 AND [SettingsName] = N'MultipleTimeEntryRequestsNotification' AND [PropertyName] = N'TextBody';
END
ELSE
BEGIN
    INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
    VALUES (1, N'MultipleTimeEntryRequestsNotification', N'TextBody', @TextBody);
END;
");
        }

        /// <summary>
        /// Down is empty, so rolling back past this version leaves both template rows as the last
        /// Up wrote them, and any values they held before are not restored.
        /// </summary>
        public override void Down()
        {
        }
    }
}
