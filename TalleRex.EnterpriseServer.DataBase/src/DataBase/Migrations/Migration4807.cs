/*
 * Seeds four e-mail letter templates for a skillset update request flow into dbo.UserSettings,
 * storing one row per setting keyed by UserID 1, a SettingsName per letter and a PropertyName per
 * setting. Up calls one private method per letter, and each method hands a single T-SQL batch to
 * FluentMigrator's Execute.Sql, which queues the batch to run when the migration is applied. Every
 * batch follows the same two steps: a MERGE upserts seven short settings, then an
 * UPDATE-then-INSERT pair upserts the long HtmlBody and TextBody properties. The letters cover the
 * invitation to the peer user, the notice to authorizers, the review result for authorizers and
 * the review result for the peer, and their bodies carry #Name# placeholders such as
 * #PeerUserFirstName# and #ApprovalLink#.
 */
using FluentMigrator;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The version number 4807 fixes where this migration falls in FluentMigrator's ordering, and
    /// the runner records it in its version table so Up runs once per database. Renumbering it
    /// would make an already migrated database apply it again; because every statement below is an
    /// upsert, that second run would overwrite the rows rather than duplicate them.
    /// </summary>
    [Migration(4807, "#13695 Add Skillset Update Request mail templates")]
    public class Migration4807 : Migration
    {
        private const string Style =
        @"    <style type=""text/css"">
        .Summary { background-color: ##ffffff; padding: 5px; font-family: Tahoma; font-size: 9pt; }
        .Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
        .Summary A { color: ##0153A4; }
        .Summary TABLE { border: solid 1px ##e5e5e5; border-collapse: collapse; width: 100%; margin-top: 8px; }
        .Summary TD.Label { padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: solid 1px ##e5e5e5; }
        .Summary TD { padding: 8px; font-size: 9pt; border: solid 1px ##e5e5e5; }
        .SummaryBox { background-color: ##f5f5f5; padding: 10px; margin: 12px 0; border: solid 1px ##e5e5e5; }
        .FooterText { margin-top: 20px; font-size: 8pt; color: ##666; }
        .FooterSignature { margin-top: 20px; font-weight: bold; }
    </style>";

        private const string HtmlFooter =
        @"        <p class=""FooterSignature"">
            The SyteRa Team<br />
            1-800-555-0100
        </p>";

        private const string TextFooter =
@"The SyteRa Team
1-800-555-0100";

        /// <summary>
        /// The four batches are queued in this order, but each one writes only rows under its own
        /// SettingsName. The order therefore has no effect on the final data, and one letter can be
        /// changed, added or removed without touching the others.
        /// </summary>
        public override void Up()
        {
            // Writes the rows for the SkillsetUpdateRequestInvitationLetter settings name.
            AddInvitationTemplate();
            // Writes the rows for the SkillsetUpdateRequestNotificationForAuthorizersLetter
            // settings name.
            AddNotificationForAuthorizersTemplate();
            // Writes the rows for the SkillsetUpdateRequestApprovalStatusForAuthorizersLetter
            // settings name.
            AddApprovalStatusForAuthorizersTemplate();
            // Writes the rows for the SkillsetUpdateRequestDecisionForPeerLetter settings name.
            AddDecisionForPeerTemplate();
        }

        /// <summary>
        /// Builds the invitation sent to the peer user. It greets them by #PeerUserFirstName#,
        /// links to the form through #PublicLink#, and puts #PeerUserUsername# in the subject. It
        /// is the only one of the four letters whose body has no details table.
        /// </summary>
        private void AddInvitationTemplate()
        {
            // The MERGE matches on UserID, SettingsName and PropertyName together, so each of the
            // seven properties maps to exactly one row. A matched row has its value overwritten,
            // which means a rerun resets any later edit of these settings to the values listed
            // here. Every value is stored as text, for example N'True', N'False' and N'Normal',
            // while CC and AipLabelId are empty strings. The N prefix keeps the en dash in the
            // subject intact in the nvarchar column; without it the dash would pass through the
            // database's non-Unicode code page.
            Execute.Sql(@"MERGE dbo.UserSettings AS target
USING (VALUES
(1,N'SkillsetUpdateRequestInvitationLetter',N'CC',N''),
(1,N'SkillsetUpdateRequestInvitationLetter',N'From',N'help@sytera.example'),
(1,N'SkillsetUpdateRequestInvitationLetter',N'EnableLetter',N'True'),
(1,N'SkillsetUpdateRequestInvitationLetter',N'ResellerReport',N'False'),
(1,N'SkillsetUpdateRequestInvitationLetter',N'Priority',N'Normal'),
(1,N'SkillsetUpdateRequestInvitationLetter',N'AipLabelId',N''),
(1,N'SkillsetUpdateRequestInvitationLetter',N'Subject',N'Skillset Update Request – #PeerUserUsername#')
) AS source(UserID,SettingsName,PropertyName,PropertyValue)
ON target.UserID = source.UserID AND target.SettingsName = source.SettingsName AND target.PropertyName = source.PropertyName
WHEN MATCHED THEN UPDATE SET PropertyValue = source.PropertyValue
WHEN NOT MATCHED THEN INSERT (UserID,SettingsName,PropertyName,PropertyValue) VALUES (source.UserID,source.SettingsName,source.PropertyName,source.PropertyValue);

DECLARE @HtmlBody nvarchar(MAX)
Set @HtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Skillset Update Request Invitation</title>
    <style type=""text/css"">
        .Summary { background-color: ##ffffff; padding: 5px; font-family: Tahoma; font-size: 9pt; }
        .Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
        .Summary A { color: ##0153A4; }
        .Summary TABLE { border: solid 1px ##e5e5e5; border-collapse: collapse; width: 100%; margin-top: 8px; }
        .Summary TD.Label { padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: solid 1px ##e5e5e5; }
        .Summary TD { padding: 8px; font-size: 9pt; border: solid 1px ##e5e5e5; }
        .SummaryBox { background-color: ##f5f5f5; padding: 10px; margin: 12px 0; border: solid 1px ##e5e5e5; }
        .FooterText { margin-top: 20px; font-size: 8pt; color: ##666; }
        .FooterSignature { margin-top: 20px; font-weight: bold; }
    </style>
</head>
<body>
    <div class=""Summary"">
        <div class=""Header"">Skillset Update Request</div>
        <p>Hello <strong>#PeerUserFirstName#</strong>,</p>
        <p>You have been invited to review and update your current skillsets and certifications. Please use the secure link below to complete the update:</p>
        <p><a href=""#PublicLink#"">Open Skillset Update Form</a></p>
        <p>Once submitted, your request will be reviewed by your designated Skillset Update Authorizers.</p>
        <p class=""FooterSignature"">
            The SyteRa Team<br />
            1-800-555-0100
        </p>
    </div>
</body>
</html>';

UPDATE dbo.UserSettings SET PropertyValue = @HtmlBody WHERE UserID = 1 AND SettingsName = N'SkillsetUpdateRequestInvitationLetter' AND PropertyName = N'HtmlBody';
IF @@ROWCOUNT = 0 INSERT INTO dbo.UserSettings (UserID,SettingsName,PropertyName,PropertyValue) VALUES (1,N'SkillsetUpdateRequestInvitationLetter',N'HtmlBody',@HtmlBody);

DECLARE @TextBody nvarchar(MAX)
Set @TextBody = N'Hello #PeerUserFirstName#,

You have been invited to review and update your current skillsets and certifications. Please use the secure link below to complete the update:

#PublicLink#

Once submitted, your request will be reviewed by your designated Skillset Update Authorizers.

The SyteRa Team
1-800-555-0100';

UPDATE dbo.UserSettings SET PropertyValue = @TextBody WHERE UserID = 1 AND SettingsName = N'SkillsetUpdateRequestInvitationLetter' AND PropertyName = N'TextBody';
IF @@ROWCOUNT = 0 INSERT INTO dbo.UserSettings (UserID,SettingsName,PropertyName,PropertyValue) VALUES (1,N'SkillsetUpdateRequestInvitationLetter',N'TextBody',@TextBody);");
        }

        /// <summary>
        /// Builds the notice that tells an authorizer a new request exists. It is addressed by
        /// #AuthorizerFirstName# and shows a two-row table with #PeerUserFullName#
        /// (#PeerUserEmail#) and #RequestDateTime#. The review link comes from #ApprovalLink#, and
        /// the subject names the requester through #PeerUserFullName#.
        /// </summary>
        private void AddNotificationForAuthorizersTemplate()
        {
            // Each body is written with UPDATE followed by IF @@ROWCOUNT = 0 INSERT. @@ROWCOUNT
            // reports only the statement just before it, so nothing may be inserted between the
            // two lines. For example, if an HtmlBody row already exists the UPDATE touches 1 row
            // and the INSERT is skipped. If the row is absent the count is 0 and the row is
            // created, so each run leaves exactly one HtmlBody row and one TextBody row.
            Execute.Sql(@"MERGE dbo.UserSettings AS target
USING (VALUES
(1,N'SkillsetUpdateRequestNotificationForAuthorizersLetter',N'CC',N''),
(1,N'SkillsetUpdateRequestNotificationForAuthorizersLetter',N'From',N'help@sytera.example'),
(1,N'SkillsetUpdateRequestNotificationForAuthorizersLetter',N'EnableLetter',N'True'),
(1,N'SkillsetUpdateRequestNotificationForAuthorizersLetter',N'ResellerReport',N'False'),
(1,N'SkillsetUpdateRequestNotificationForAuthorizersLetter',N'Priority',N'Normal'),
(1,N'SkillsetUpdateRequestNotificationForAuthorizersLetter',N'AipLabelId',N''),
(1,N'SkillsetUpdateRequestNotificationForAuthorizersLetter',N'Subject',N'New Skillset Update Request from #PeerUserFullName#')
) AS source(UserID,SettingsName,PropertyName,PropertyValue)
ON target.UserID = source.UserID AND target.SettingsName = source.SettingsName AND target.PropertyName = source.PropertyName
WHEN MATCHED THEN UPDATE SET PropertyValue = source.PropertyValue
WHEN NOT MATCHED THEN INSERT (UserID,SettingsName,PropertyName,PropertyValue) VALUES (source.UserID,source.SettingsName,source.PropertyName,source.PropertyValue);

DECLARE @HtmlBody nvarchar(MAX)
Set @HtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Skillset Update Request Notification</title>
    <style type=""text/css"">
        .Summary { background-color: ##ffffff; padding: 5px; font-family: Tahoma; font-size: 9pt; }
        .Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
        .Summary A { color: ##0153A4; }
        .Summary TABLE { border: solid 1px ##e5e5e5; border-collapse: collapse; width: 100%; margin-top: 8px; }
        .Summary TD.Label { padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: solid 1px ##e5e5e5; }
        .Summary TD { padding: 8px; font-size: 9pt; border: solid 1px ##e5e5e5; }
        .SummaryBox { background-color: ##f5f5f5; padding: 10px; margin: 12px 0; border: solid 1px ##e5e5e5; }
        .FooterText { margin-top: 20px; font-size: 8pt; color: ##666; }
        .FooterSignature { margin-top: 20px; font-weight: bold; }
    </style>
</head>
<body>
    <div class=""Summary"">
        <div class=""Header"">New Skillset Update Request</div>
        <p>Hello <strong>#AuthorizerFirstName#</strong>,</p>
        <p>A new Skillset Update Request has been submitted by:</p>
        <table>
            <tr><td class=""Label"">User</td><td>#PeerUserFullName# (#PeerUserEmail#)</td></tr>
            <tr><td class=""Label"">Submitted Date/Time</td><td>#RequestDateTime#</td></tr>
        </table>
        <p>Please review and approve or reject the request using the following secure link:</p>
        <p><a href=""#ApprovalLink#"">Review Skillset Update Request</a></p>
        <p class=""FooterSignature"">
            The SyteRa Team<br />
            1-800-555-0100
        </p>
    </div>
</body>
</html>';

UPDATE dbo.UserSettings SET PropertyValue = @HtmlBody WHERE UserID = 1 AND SettingsName = N'SkillsetUpdateRequestNotificationForAuthorizersLetter' AND PropertyName = N'HtmlBody';
IF @@ROWCOUNT = 0 INSERT INTO dbo.UserSettings (UserID,SettingsName,PropertyName,PropertyValue) VALUES (1,N'SkillsetUpdateRequestNotificationForAuthorizersLetter',N'HtmlBody',@HtmlBody);

DECLARE @TextBody nvarchar(MAX)
Set @TextBody = N'Hello #AuthorizerFirstName#,

A new Skillset Update Request has been submitted by:

User: #PeerUserFullName# (#PeerUserEmail#)
Submitted Date/Time: #RequestDateTime#

Please review and approve or reject the request using the following secure link:

#ApprovalLink#

The SyteRa Team
1-800-555-0100';

UPDATE dbo.UserSettings SET PropertyValue = @TextBody WHERE UserID = 1 AND SettingsName = N'SkillsetUpdateRequestNotificationForAuthorizersLetter' AND PropertyName = N'TextBody';
IF @@ROWCOUNT = 0 INSERT INTO dbo.UserSettings (UserID,SettingsName,PropertyName,PropertyValue) VALUES (1,N'SkillsetUpdateRequestNotificationForAuthorizersLetter',N'TextBody',@TextBody);");
        }

        /// <summary>
        /// Builds the letter that tells authorizers a request has been reviewed. Its table shows
        /// #ReviewerFullName# and a status cell whose ad:if/ad:else markup is written to produce
        /// Approved or Rejected from #IsApproved#. #AuthorizerComment# goes in the SummaryBox
        /// panel. The same ad:if markup also appears in the plain-text body, so the text letter
        /// depends on that markup being handled as well.
        /// </summary>
        private void AddApprovalStatusForAuthorizersTemplate()
        {
            // Inside this C# verbatim string a doubled "" becomes a single " in the SQL, which
            // gives attributes such as xmlns="..." and class="Summary". A single quote, by
            // contrast, would end the N'...' literal, so any apostrophe added to the letter text
            // must be written as '' in the SQL; the current text contains none. The CSS colour
            // values are stored with their doubled ## exactly as written, because neither C# nor
            // T-SQL treats # specially.
            Execute.Sql(@"MERGE dbo.UserSettings AS target
USING (VALUES
(1,N'SkillsetUpdateRequestApprovalStatusForAuthorizersLetter',N'CC',N''),
(1,N'SkillsetUpdateRequestApprovalStatusForAuthorizersLetter',N'From',N'help@sytera.example'),
(1,N'SkillsetUpdateRequestApprovalStatusForAuthorizersLetter',N'EnableLetter',N'True'),
(1,N'SkillsetUpdateRequestApprovalStatusForAuthorizersLetter',N'ResellerReport',N'False'),
(1,N'SkillsetUpdateRequestApprovalStatusForAuthorizersLetter',N'Priority',N'Normal'),
(1,N'SkillsetUpdateRequestApprovalStatusForAuthorizersLetter',N'AipLabelId',N''),
(1,N'SkillsetUpdateRequestApprovalStatusForAuthorizersLetter',N'Subject',N'Skillset Update Request for #PeerUserFullName# has been reviewed')
) AS source(UserID,SettingsName,PropertyName,PropertyValue)
ON target.UserID = source.UserID AND target.SettingsName = source.SettingsName AND target.PropertyName = source.PropertyName
WHEN MATCHED THEN UPDATE SET PropertyValue = source.PropertyValue
WHEN NOT MATCHED THEN INSERT (UserID,SettingsName,PropertyName,PropertyValue) VALUES (source.UserID,source.SettingsName,source.PropertyName,source.PropertyValue);

DECLARE @HtmlBody nvarchar(MAX)
Set @HtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Skillset Update Request Reviewed</title>
    <style type=""text/css"">
        .Summary { background-color: ##ffffff; padding: 5px; font-family: Tahoma; font-size: 9pt; }
        .Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
        .Summary A { color: ##0153A4; }
        .Summary TABLE { border: solid 1px ##e5e5e5; border-collapse: collapse; width: 100%; margin-top: 8px; }
        .Summary TD.Label { padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: solid 1px ##e5e5e5; }
        .Summary TD { padding: 8px; font-size: 9pt; border: solid 1px ##e5e5e5; }
        .SummaryBox { background-color: ##f5f5f5; padding: 10px; margin: 12px 0; border: solid 1px ##e5e5e5; }
        .FooterText { margin-top: 20px; font-size: 8pt; color: ##666; }
        .FooterSignature { margin-top: 20px; font-weight: bold; }
    </style>
</head>
<body>
    <div class=""Summary"">
        <div class=""Header"">Skillset Update Request Reviewed</div>
        <p>Hello <strong>#AuthorizerFirstName#</strong>,</p>
        <p>The Skillset Update Request submitted by <strong>#PeerUserFullName# (#PeerUserEmail#)</strong> has been reviewed by:</p>
        <table>
            <tr><td class=""Label"">Authorizer</td><td>#ReviewerFullName#</td></tr>
            <tr><td class=""Label"">Status</td><td><ad:if test=""#IsApproved#"">Approved<ad:else>Rejected</ad:if></td></tr>
        </table>
        <div class=""SummaryBox""><strong>Comment:</strong><br />#AuthorizerComment#</div>
        <p class=""FooterSignature"">
            The SyteRa Team<br />
            1-800-555-0100
        </p>
    </div>
</body>
</html>';

UPDATE dbo.UserSettings SET PropertyValue = @HtmlBody WHERE UserID = 1 AND SettingsName = N'SkillsetUpdateRequestApprovalStatusForAuthorizersLetter' AND PropertyName = N'HtmlBody';
IF @@ROWCOUNT = 0 INSERT INTO dbo.UserSettings (UserID,SettingsName,PropertyName,PropertyValue) VALUES (1,N'SkillsetUpdateRequestApprovalStatusForAuthorizersLetter',N'HtmlBody',@HtmlBody);

DECLARE @TextBody nvarchar(MAX)
Set @TextBody = N'Hello #AuthorizerFirstName#,

The Skillset Update Request submitted by #PeerUserFullName# (#PeerUserEmail#) has been reviewed by:

Authorizer: #ReviewerFullName#

Status: <ad:if test=""#IsApproved#"">Approved<ad:else>Rejected</ad:if>

Comment:
#AuthorizerComment#

The SyteRa Team
1-800-555-0100';

UPDATE dbo.UserSettings SET PropertyValue = @TextBody WHERE UserID = 1 AND SettingsName = N'SkillsetUpdateRequestApprovalStatusForAuthorizersLetter' AND PropertyName = N'TextBody';
IF @@ROWCOUNT = 0 INSERT INTO dbo.UserSettings (UserID,SettingsName,PropertyName,PropertyValue) VALUES (1,N'SkillsetUpdateRequestApprovalStatusForAuthorizersLetter',N'TextBody',@TextBody);");
        }

        /// <summary>
        /// Builds the result letter sent to the peer user. It uses the same status markup and
        /// comment box as the authorizer version, but it is addressed by #PeerUserFirstName# and
        /// lists Status before Reviewed By. Its subject holds no placeholder, so every peer
        /// receives the same subject line.
        /// </summary>
        private void AddDecisionForPeerTemplate()
        {
            // Each Execute.Sql call runs as its own batch, and T-SQL variables live only for their
            // batch. That is why @HtmlBody and @TextBody can be declared again in every method.
            // Joining two of these methods' SQL into one string would declare each variable twice
            // in the same batch, and that batch would fail.
            Execute.Sql(@"MERGE dbo.UserSettings AS target
USING (VALUES
(1,N'SkillsetUpdateRequestDecisionForPeerLetter',N'CC',N''),
(1,N'SkillsetUpdateRequestDecisionForPeerLetter',N'From',N'help@sytera.example'),
(1,N'SkillsetUpdateRequestDecisionForPeerLetter',N'EnableLetter',N'True'),
(1,N'SkillsetUpdateRequestDecisionForPeerLetter',N'ResellerReport',N'False'),
(1,N'SkillsetUpdateRequestDecisionForPeerLetter',N'Priority',N'Normal'),
(1,N'SkillsetUpdateRequestDecisionForPeerLetter',N'AipLabelId',N''),
(1,N'SkillsetUpdateRequestDecisionForPeerLetter',N'Subject',N'Your Skillset Update Request has been reviewed')
) AS source(UserID,SettingsName,PropertyName,PropertyValue)
ON target.UserID = source.UserID AND target.SettingsName = source.SettingsName AND target.PropertyName = source.PropertyName
WHEN MATCHED THEN UPDATE SET PropertyValue = source.PropertyValue
WHEN NOT MATCHED THEN INSERT (UserID,SettingsName,PropertyName,PropertyValue) VALUES (source.UserID,source.SettingsName,source.PropertyName,source.PropertyValue);

DECLARE @HtmlBody nvarchar(MAX)
Set @HtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Your Skillset Update Request has been reviewed</title>
    <style type=""text/css"">
        .Summary { background-color: ##ffffff; padding: 5px; font-family: Tahoma; font-size: 9pt; }
        .Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
        .Summary A { color: ##0153A4; }
        .Summary TABLE { border: solid 1px ##e5e5e5; border-collapse: collapse; width: 100%; margin-top: 8px; }
        .Summary TD.Label { padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: solid 1px ##e5e5e5; }
        .Summary TD { padding: 8px; font-size: 9pt; border: solid 1px ##e5e5e5; }
        .SummaryBox { background-color: ##f5f5f5; padding: 10px; margin: 12px 0; border: solid 1px ##e5e5e5; }
        .FooterText { margin-top: 20px; font-size: 8pt; color: ##666; }
        .FooterSignature { margin-top: 20px; font-weight: bold; }
    </style>
</head>
<body>
    <div class=""Summary"">
        <div class=""Header"">Skillset Update Request Reviewed</div>
        <p>Hello <strong>#PeerUserFirstName#</strong>,</p>
        <p>Your Skillset Update Request has been reviewed.</p>
        <table>
            <tr><td class=""Label"">Status</td><td><ad:if test=""#IsApproved#"">Approved<ad:else>Rejected</ad:if></td></tr>
            <tr><td class=""Label"">Reviewed By</td><td>#ReviewerFullName#</td></tr>
        </table>
        <div class=""SummaryBox""><strong>Comment:</strong><br />#AuthorizerComment#</div>
        <p class=""FooterSignature"">
            The SyteRa Team<br />
            1-800-555-0100
        </p>
    </div>
</body>
</html>';

UPDATE dbo.UserSettings SET PropertyValue = @HtmlBody WHERE UserID = 1 AND SettingsName = N'SkillsetUpdateRequestDecisionForPeerLetter' AND PropertyName = N'HtmlBody';
IF @@ROWCOUNT = 0 INSERT INTO dbo.UserSettings (UserID,SettingsName,PropertyName,PropertyValue) VALUES (1,N'SkillsetUpdateRequestDecisionForPeerLetter',N'HtmlBody',@HtmlBody);

DECLARE @TextBody nvarchar(MAX)
Set @TextBody = N'Hello #PeerUserFirstName#,

Your Skillset Update Request has been reviewed.

Status: <ad:if test=""#IsApproved#"">Approved<ad:else>Rejected</ad:if>

Reviewed By:
#ReviewerFullName#

Comment:
#AuthorizerComment#

The SyteRa Team
1-800-555-0100';

UPDATE dbo.UserSettings SET PropertyValue = @TextBody WHERE UserID = 1 AND SettingsName = N'SkillsetUpdateRequestDecisionForPeerLetter' AND PropertyName = N'TextBody';
IF @@ROWCOUNT = 0 INSERT INTO dbo.UserSettings (UserID,SettingsName,PropertyName,PropertyValue) VALUES (1,N'SkillsetUpdateRequestDecisionForPeerLetter',N'TextBody',@TextBody);");
        }

        /// <summary>
        /// Down runs no statements. Rolling back past version 4807 therefore leaves every row
        /// written by Up in dbo.UserSettings.
        /// </summary>
        public override void Down()
        {
        }
    }
}
