/*
 * Seeds the settings of an email notification template under user 1 as UserSettings rows: sender,
 * CC, enable flag, reseller flag, priority, label, subject, and HTML and plain-text bodies. Each
 * row is keyed by settings name plus property name. Up runs a single SQL script that inserts each
 * row only if it is missing. Down cannot undo it.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The version number orders this migration among the others. FluentMigrator applies versions
    /// in ascending order and records each applied one, so Up runs once per database.
    /// </summary>
    [Migration (4594, "#13610. New Mail Template - Approved PTO Deleted Notification")]

    public class Migration4594 : Migration
    {
        /// <summary>
        /// Up sends the whole script through one Execute.Sql call. Nothing in C# depends on its
        /// outcome beyond the exception that a failing statement raises.
        /// </summary>
        public override void Up()
        {
            // Every insert is guarded by IF NOT EXISTS on user 1, settings name and property name,
            // so re-running adds only missing rows and never overwrites values already edited.
            // Literals holding the en dash and arrow carry the N prefix so SQL Server keeps them
            // as Unicode. Inside this verbatim C# string each doubled quote becomes one quote in
            // the SQL. The HtmlBody variable is declared in the same batch as its insert because a
            // T-SQL variable does not survive past GO. Subject and both bodies share the same
            // #Name# placeholders.
            Execute.Sql(@"-- !!! Settings for the Approved PTO Deleted Notification template !!!

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'ApprovedPtoDeletedNotification' AND [PropertyName] = N'CC')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'ApprovedPtoDeletedNotification', N'CC', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'ApprovedPtoDeletedNotification' AND [PropertyName] = N'From')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'ApprovedPtoDeletedNotification', N'From', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'ApprovedPtoDeletedNotification' AND [PropertyName] = N'EnableLetter')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'ApprovedPtoDeletedNotification', N'EnableLetter', 'True');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'ApprovedPtoDeletedNotification' AND [PropertyName] = N'ResellerReport')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'ApprovedPtoDeletedNotification', N'ResellerReport', 'False');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'ApprovedPtoDeletedNotification' AND [PropertyName] = N'Priority')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'ApprovedPtoDeletedNotification', N'Priority', 'Normal');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'ApprovedPtoDeletedNotification' AND [PropertyName] = N'AipLabelId')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'ApprovedPtoDeletedNotification', N'AipLabelId', '');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'ApprovedPtoDeletedNotification' AND [PropertyName] = N'Subject')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'ApprovedPtoDeletedNotification', N'Subject', N'Approved PTO Deleted – #DisplayName# (#DateFrom# -> #DateTo#)');
END
GO

DECLARE @ApprovedPtoDeletedNotificationHtmlBody nvarchar(MAX)

Set @ApprovedPtoDeletedNotificationHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
	<title>Approved PTO Deleted Notification</title>
	<style type=""text/css"">
		.Summary { background-color: ##ffffff; padding: 5px; }
		.Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
		.Summary A { color: ##0153A4; }
		.Summary { font-family: Tahoma; font-size: 9pt; }
		.Summary H1 { font-size: 1.7em; color: ##1F4978; border-bottom: dotted 3px ##efefef; }
		.Summary H2 { font-size: 1.3em; color: ##1F4978; } 
		.Summary TABLE { border: solid 1px ##e5e5e5; }
		.Summary TH,
		.Summary TD.Label { padding: 5px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; }
		.Summary TD { padding: 8px; font-size: 9pt; }
		.Summary UL LI { font-size: 1.1em; font-weight: bold; }
		.Summary UL UL LI { font-size: 0.9em; font-weight: normal; }
	</style>
</head>
<body>
	<div class=""Summary"">
		<div>Hello #FirstName#,</div>
		
		<div>&nbsp;</div>
		
		<div>The following approved PTO request has been deleted:</div>
		
		<div>&nbsp;</div>
		
		<div><strong>Requester:</strong> #DisplayName#</div>
		<div><strong>Date Range:</strong> #DateFrom# → #DateTo#</div>
		<div><strong>Reason for Cancellation:</strong> #CancellationReason#</div>
		<div><strong>Deleted By:</strong> #DeletedByDisplayName#</div>
		<div><strong>Deleted On:</strong> #DeletedDateTime#</div>
		
		<div>&nbsp;</div>
		
		<div>This PTO record has been removed from the system, and the related ConnectWise calendar event has been deleted.</div>
		
		<div>&nbsp;</div>
		
		<div>If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-010-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to help@contoso.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing Contoso.</div>
		
		<div>&nbsp;</div>
		
		<div>The Contoso Team</div>
		
		<div>&nbsp;</div>
		
		<div>1-800-555-0100</div>
	</div>
</body>
</html>';

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'ApprovedPtoDeletedNotification' AND [PropertyName]= N'HtmlBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'ApprovedPtoDeletedNotification', N'HtmlBody', @ApprovedPtoDeletedNotificationHtmlBody)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'ApprovedPtoDeletedNotification' AND [PropertyName]= N'TextBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'ApprovedPtoDeletedNotification', N'TextBody', N'Hello #FirstName#,

The following approved PTO request has been deleted:

Requester: #DisplayName#
Date Range: #DateFrom# → #DateTo#
Reason for Cancellation: #CancellationReason#
Deleted By: #DeletedByDisplayName#
Deleted On: #DeletedDateTime#

This PTO record has been removed from the system, and the related ConnectWise calendar event has been deleted.

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-010-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to help@contoso.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing Contoso.

The Contoso Team

1-800-555-0100')
END
GO
");
        }

        /// <summary>
        /// FluentMigrator calls Down when migrating below this version. Throwing
        /// NotSupportedException makes such a rollback stop here, so removing these settings rows
        /// has to be done by hand.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
