/*
 * Seeds three notification letter templates for UserID 1 in dbo.UserSettings with raw T-SQL run
 * through FluentMigrator. Up calls three private methods in turn, and each one passes a single SQL
 * string to Execute.Sql. In that string one MERGE writes seven short properties: CC, From,
 * EnableLetter, ResellerReport, Priority, AipLabelId and Subject. HtmlBody and TextBody are then
 * each written by an UPDATE, followed by an INSERT when the UPDATE changed nothing. Placeholders
 * such as #RequestType# and the ad:if and ad:foreach tags are stored as literal text, and the
 * migration resolves none of them.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Migration 4691 installs three letter templates as rows in dbo.UserSettings under UserID 1.
	/// Each template is stored one property per row, keyed by the triple of UserID, SettingsName
	/// and PropertyName. Every statement either updates an existing row or inserts a missing one,
	/// so running Up again leaves one row per key with the values written here. Any edits an
	/// administrator made to these templates in the database are overwritten, not merged.
	/// </summary>
	[Migration( version: 4691,
		 description: @"#13233 Add Active User Automation Outcome Mail Template" )]
	public class Migration4691 : Migration
	{
		/// <summary>
		/// The three templates are written independently and in no required order; each Execute.Sql
		/// batch touches only its own SettingsName. A failure in one batch does not undo the rows
		/// an earlier batch already wrote.
		/// </summary>
		public override void Up()
		{
			// Template sent to the authorizer asking for approval of an automation request. Its
			// placeholders are #AuthorizerFirstName#, #RequestType#, #RequestSource#,
			// #RequestedFullName#, #RequestedEmail#, #OrganizationName#, #SubmittedDate#,
			// #ApprovalLink# and the #Details# collection. Code that fills the letter must supply
			// values under exactly these names.
			AddAutomationActiveUserRequestNotificationLetterTemplate();
			// Decision template, sent once the authorizer has acted. It uses #UserFirstName# and
			// adds the #IsRejected# and #ShowUserProperties# conditional blocks.
			AddAutomationActiveUserRequestDecisionNotificationLetterTemplate();
			// Outcome template. It carries the same conditional blocks as the decision letter, and
			// its subject omits the authorizer name.
			AddAutomationActiveUserRequestOutcomeNotificationLetterTemplate();
		}

		/// <summary>
		/// Writes every property of the approval-request letter: the short header values through
		/// MERGE, then HtmlBody and TextBody as nvarchar(MAX) variables.
		/// </summary>
		private void AddAutomationActiveUserRequestNotificationLetterTemplate()
		{
			// In a C# verbatim string each doubled quote becomes one quote character, so SQL
			// Server receives attributes such as class="Summary" with ordinary double quotes.
			// Single quotes delimit the N'...' T-SQL literals, so an apostrophe added to any
			// letter text must be written as two single quotes or it ends the literal early.
			Execute.Sql( @"MERGE dbo.UserSettings AS target
USING (VALUES
(1,N'AutomationActiveUserRequestNotificationLetter',N'CC',N'support@HostingCompany.com'),
(1,N'AutomationActiveUserRequestNotificationLetter',N'From',N'support@HostingCompany.com'),
(1,N'AutomationActiveUserRequestNotificationLetter',N'EnableLetter',N'True'),
(1,N'AutomationActiveUserRequestNotificationLetter',N'ResellerReport',N'False'),
(1,N'AutomationActiveUserRequestNotificationLetter',N'Priority',N'Normal'),
(1,N'AutomationActiveUserRequestNotificationLetter',N'AipLabelId',N''),
(1,N'AutomationActiveUserRequestNotificationLetter',N'Subject',N'#RequestType# Request – Approval Required')
) AS source(UserID,SettingsName,PropertyName,PropertyValue)

ON target.UserID = source.UserID
AND target.SettingsName = source.SettingsName
AND target.PropertyName = source.PropertyName

WHEN MATCHED THEN
UPDATE SET PropertyValue = source.PropertyValue

WHEN NOT MATCHED THEN
INSERT (UserID,SettingsName,PropertyName,PropertyValue)
VALUES (source.UserID,source.SettingsName,source.PropertyName,source.PropertyValue);

DECLARE @HtmlBody nvarchar(MAX)

Set @HtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Automation Active User Request</title>

    <style type=""text/css"">
        .Summary {
            background-color: ##ffffff;
            padding: 5px;
            font-family: Tahoma;
            font-size: 9pt;
        }

        .Summary .Header {
            padding: 10px 0px 10px 10px;
            font-size: 16pt;
            background-color: ##E5F2FF;
            color: ##1F4978;
            border-bottom: solid 2px ##86B9F7;
        }

        .Summary A {
            color: ##0153A4;
        }

        .Summary H2 {
            font-size: 1.3em;
            color: ##1F4978;
        }

        .Summary TABLE {
            border: solid 1px ##e5e5e5;
            border-collapse: collapse;
            width: 100%;
            margin-top: 8px;
        }

        .Summary TH,
        .Summary TD.Label {
            padding: 8px;
            font-size: 8pt;
            font-weight: bold;
            background-color: ##f5f5f5;
            border: solid 1px ##e5e5e5;
        }

        .Summary TD {
            padding: 8px;
            font-size: 9pt;
            border: solid 1px ##e5e5e5;
        }

        .Summary TR:nth-child(even) {
            background-color: ##f9f9f9;
        }

        .SummaryBox {
            background-color: ##f5f5f5;
            padding: 10px;
            margin: 12px 0;
            border: solid 1px ##e5e5e5;
        }

        .KeyValueList {
            margin-top: 6px;
        }

        .KeyValueItem {
            padding: 4px 0;
        }

        .FooterText {
            margin-top: 20px;
            font-size: 8pt;
            color: ##666;
        }

        .FooterSignature {
            margin-top: 20px;
            font-weight: bold;
        }
    </style>
</head>

<body>
    <div class=""Summary"">

        <div class=""Header"">
            Automation Active User Request Decision
        </div>

        <p>
            Hello <strong>#AuthorizerFirstName#</strong>,
        </p>

        <p>
            A new <strong>#RequestType#</strong> request has been submitted via external automation
            <strong>#RequestSource#</strong> and requires your approval.
        </p>

        <table>
            <tr>
                <td class=""Label"">Requested User</td>
                <td>#RequestedFullName# (#RequestedEmail#)</td>
            </tr>

            <tr>
                <td class=""Label"">Organization</td>
                <td>#OrganizationName#</td>
            </tr>

            <tr>
                <td class=""Label"">Date Submitted</td>
                <td>#SubmittedDate#</td>
            </tr>
        </table>

        <div class=""SummaryBox"">
            <strong>Requested User Details:</strong>

            <table>
                <thead>
                    <tr>
                        <th>Property Name</th>
                        <th>Property Value</th>
                    </tr>
                </thead>

                <tbody>
                    <ad:foreach collection=""#Details#"" var=""prop"">
                        <tr>
                            <td>#prop.Key#</td>
                            <td>#prop.Value#</td>
                        </tr>
                    </ad:foreach>
                </tbody>
            </table>
        </div>

        <p>
            Click the link below to review and take action:<br />
            #ApprovalLink#
        </p>

        <p class=""FooterText"">
            If you require assistance during our business hours, which are Monday through Friday
            from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat
            service for a prompt escalation of your ticket. If you need immediate assistance outside
            of these hours, please send an email to ebox@sytera.example and our on-call team will
            respond as soon as possible. We appreciate your business and thank you for choosing
            SyteRa.
        </p>

        <p class=""FooterSignature"">
            The SyteRa Team<br />
            1-800-555-0199
        </p>

    </div>
</body>
</html>';

UPDATE dbo.UserSettings
SET PropertyValue = @HtmlBody
WHERE UserID = 1
AND SettingsName = N'AutomationActiveUserRequestNotificationLetter'
AND PropertyName = N'HtmlBody';

IF @@ROWCOUNT = 0
BEGIN
INSERT INTO dbo.UserSettings (UserID,SettingsName,PropertyName,PropertyValue)
VALUES (1,N'AutomationActiveUserRequestNotificationLetter',N'HtmlBody',@HtmlBody);
END

DECLARE @TextBody nvarchar(MAX)
Set @TextBody = N'Hello #AuthorizerFirstName#,

Your **#RequestType#** request submitted via external automation **#RequestSource#** has been **#RequestStatus#**.

Requested User: #RequestedFullName# (#RequestedEmail#)
Organization: #OrganizationName#
Date Submitted: #SubmittedDate#
Authorized By: #AuthorizerFullName#

Requested Details:
<ad:foreach collection=""#Details#"" var=""prop"" index=""i"">
- #prop.Key#: #prop.Value#
</ad:foreach>

Click the link below to review and take action:
#ApprovalLink#

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to ebox@sytera.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.

The SyteRa Team  
1-800-555-0199';

UPDATE dbo.UserSettings
SET PropertyValue = @TextBody
WHERE UserID = 1
AND SettingsName = N'AutomationActiveUserRequestNotificationLetter'
AND PropertyName = N'TextBody';

IF @@ROWCOUNT = 0
BEGIN
INSERT INTO dbo.UserSettings (UserID,SettingsName,PropertyName,PropertyValue)
VALUES (1,N'AutomationActiveUserRequestNotificationLetter',N'TextBody',@TextBody);
END
" );
		}

		/// <summary>
		/// Writes the decision letter using the same MERGE-then-upsert pattern. The subject line
		/// and both bodies use #RequestStatus#. Text inside an ad:if block appears only when its
		/// test placeholder resolves true: the rejection reason depends on #IsRejected#, and the
		/// property table depends on #ShowUserProperties#. The HTML comments above those blocks are
		/// sent in the mail as ordinary markup.
		/// </summary>
		private void AddAutomationActiveUserRequestDecisionNotificationLetterTemplate()
		{
			// The SettingsName value is repeated in the MERGE source, in both UPDATE WHERE clauses
			// and in both INSERTs. Renaming the letter means changing all five places, or the
			// bodies are written under a different key from the header properties.
			Execute.Sql( @"MERGE dbo.UserSettings AS target
USING (VALUES
(1,N'AutomationActiveUserRequestDecisionNotificationLetter',N'CC',N'support@HostingCompany.com'),
(1,N'AutomationActiveUserRequestDecisionNotificationLetter',N'From',N'support@HostingCompany.com'),
(1,N'AutomationActiveUserRequestDecisionNotificationLetter',N'EnableLetter',N'True'),
(1,N'AutomationActiveUserRequestDecisionNotificationLetter',N'ResellerReport',N'False'),
(1,N'AutomationActiveUserRequestDecisionNotificationLetter',N'Priority',N'Normal'),
(1,N'AutomationActiveUserRequestDecisionNotificationLetter',N'AipLabelId',N''),
(1,N'AutomationActiveUserRequestDecisionNotificationLetter',N'Subject',N'Your #RequestType# request has been #RequestStatus# by #AuthorizerFullName#')
) AS source(UserID,SettingsName,PropertyName,PropertyValue)

ON target.UserID = source.UserID
AND target.SettingsName = source.SettingsName
AND target.PropertyName = source.PropertyName

WHEN MATCHED THEN
UPDATE SET PropertyValue = source.PropertyValue

WHEN NOT MATCHED THEN
INSERT (UserID,SettingsName,PropertyName,PropertyValue)
VALUES (source.UserID,source.SettingsName,source.PropertyName,source.PropertyValue);

DECLARE @HtmlBody nvarchar(MAX)

Set @HtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Automation Active User Request Decision</title>
    <style type=""text/css"">
        .Summary {
            background-color: ##ffffff;
            padding: 5px;
            font-family: Tahoma;
            font-size: 9pt;
        }

        .Summary .Header {
            padding: 10px 0px 10px 10px;
            font-size: 16pt;
            background-color: ##E5F2FF;
            color: ##1F4978;
            border-bottom: solid 2px ##86B9F7;
        }

        .Summary A {
            color: ##0153A4;
        }

        .Summary H2 {
            font-size: 1.3em;
            color: ##1F4978;
        }

        .Summary TABLE {
            border: solid 1px ##e5e5e5;
            border-collapse: collapse;
            width: 100%;
            margin-top: 8px;
        }

        .Summary TH,
        .Summary TD.Label {
            padding: 8px;
            font-size: 8pt;
            font-weight: bold;
            background-color: ##f5f5f5;
            border: solid 1px ##e5e5e5;
        }

        .Summary TD {
            padding: 8px;
            font-size: 9pt;
            border: solid 1px ##e5e5e5;
        }

        .Summary TR:nth-child(even) {
            background-color: ##f9f9f9;
        }

        .SummaryBox {
            background-color: ##f5f5f5;
            padding: 10px;
            margin: 12px 0;
            border: solid 1px ##e5e5e5;
        }

        .KeyValueList {
            margin-top: 6px;
        }

        .KeyValueItem {
            padding: 4px 0;
        }

        .FooterText {
            margin-top: 20px;
            font-size: 8pt;
            color: ##666;
        }

        .FooterSignature {
            margin-top: 20px;
            font-weight: bold;
        }
    </style>
</head>

<body>
    <div class=""Summary"">

        <div class=""Header"">
            Automation Active User Request Decision
        </div>

        <p>
            Hello <strong>#UserFirstName#</strong>,
        </p>

        <p>
            The <strong>#RequestType#</strong> request for user <strong>#RequestedFullName# (#RequestedEmail#)</strong>, 
            submitted via external automation <strong>#RequestSource#</strong> has been <strong>#RequestStatus#</strong> 
            by Authorizer <strong>#AuthorizerFullName#</strong>.
        </p>

        <table>
            <tr>
                <td class=""Label"">Organization</td>
                <td>#OrganizationName#</td>
            </tr>

            <tr>
                <td class=""Label"">Date Submitted</td>
                <td>#SubmittedDate#</td>
            </tr>
        </table>

        <!-- REJECTED BLOCK -->
        <ad:if test=""#IsRejected#"">
            <div class=""SummaryBox"">
                <strong>Rejection Reason:</strong><br />
                #RejectionReason#
            </div>
        </ad:if>

        <!-- USER PROPERTIES BLOCK -->
        <ad:if test=""#ShowUserProperties#"">
            <div class=""SummaryBox"">
                <strong>Requested User Details:</strong>

                <table>
                    <thead>
                        <tr>
                            <th>Property Name</th>
                            <th>Property Value</th>
                        </tr>
                    </thead>

                    <tbody>
                        <ad:foreach collection=""#UserProperties#"" var=""prop"">
                            <tr>
                                <td>#prop.Key#</td>
                                <td>#prop.Value#</td>
                            </tr>
                        </ad:foreach>
                    </tbody>
                </table>
            </div>
        </ad:if>

        <p class=""FooterText"">
            If you require assistance during our business hours, which are Monday through Friday
            from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat
            service for a prompt escalation of your ticket. If you need immediate assistance outside
            of these hours, please send an email to ebox@sytera.example and our on-call team will
            respond as soon as possible. We appreciate your business and thank you for choosing
            SyteRa.
        </p>

        <p class=""FooterSignature"">
            The SyteRa Team<br />
            1-800-555-0199
        </p>

    </div>
</body>
</html>';

UPDATE dbo.UserSettings
SET PropertyValue = @HtmlBody
WHERE UserID = 1
AND SettingsName = N'AutomationActiveUserRequestDecisionNotificationLetter'
AND PropertyName = N'HtmlBody';

IF @@ROWCOUNT = 0
BEGIN
INSERT INTO dbo.UserSettings (UserID,SettingsName,PropertyName,PropertyValue)
VALUES (1,N'AutomationActiveUserRequestDecisionNotificationLetter',N'HtmlBody',@HtmlBody);
END

DECLARE @TextBody nvarchar(MAX)
Set @TextBody = N'Hello #UserFirstName#,

The **#RequestType#** request for user **#RequestedFullName# (#RequestedEmail#)** submitted via external automation **#RequestSource#** has been **#RequestStatus#** by Authorizer **#AuthorizerFullName#**.

Organization: #OrganizationName#
Date Submitted: #SubmittedDate#

<ad:if test=""#IsRejected#"">
Rejection Reason:
#RejectionReason#
</ad:if>

<ad:if test=""#ShowUserProperties#"">
Requested User Details:
<ad:foreach collection=""#UserProperties#"" var=""prop"" index=""i"">
- #prop.Key#: #prop.Value#
</ad:foreach>
</ad:if>

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to ebox@sytera.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.

The SyteRa Team  
1-800-555-0199';

UPDATE dbo.UserSettings
SET PropertyValue = @TextBody
WHERE UserID = 1
AND SettingsName = N'AutomationActiveUserRequestDecisionNotificationLetter'
AND PropertyName = N'TextBody';

IF @@ROWCOUNT = 0
BEGIN
INSERT INTO dbo.UserSettings (UserID,SettingsName,PropertyName,PropertyValue)
VALUES (1,N'AutomationActiveUserRequestDecisionNotificationLetter',N'TextBody',@TextBody);
END
" );
		}

		/// <summary>
		/// Writes the outcome letter using the same pattern. Its table labels #AuthorizerFullName#
		/// as Submitted By, while its text body labels the same value Authorized By. The subject
		/// uses #RequestStatus#, as the bodies do.
		/// </summary>
		private void AddAutomationActiveUserRequestOutcomeNotificationLetterTemplate()
		{
			// This batch touches only rows whose SettingsName is
			// AutomationActiveUserRequestOutcomeNotificationLetter.
			Execute.Sql( @"MERGE dbo.UserSettings AS target
USING (VALUES
(1,N'AutomationActiveUserRequestOutcomeNotificationLetter',N'CC',N'support@HostingCompany.com'),
(1,N'AutomationActiveUserRequestOutcomeNotificationLetter',N'From',N'support@HostingCompany.com'),
(1,N'AutomationActiveUserRequestOutcomeNotificationLetter',N'EnableLetter',N'True'),
(1,N'AutomationActiveUserRequestOutcomeNotificationLetter',N'ResellerReport',N'False'),
(1,N'AutomationActiveUserRequestOutcomeNotificationLetter',N'Priority',N'Normal'),
(1,N'AutomationActiveUserRequestOutcomeNotificationLetter',N'AipLabelId',N''),
(1,N'AutomationActiveUserRequestOutcomeNotificationLetter',N'Subject',N'Your #RequestType# request has been #RequestStatus#')
) AS source(UserID,SettingsName,PropertyName,PropertyValue)

ON target.UserID = source.UserID
AND target.SettingsName = source.SettingsName
AND target.PropertyName = source.PropertyName

WHEN MATCHED THEN
UPDATE SET PropertyValue = source.PropertyValue

WHEN NOT MATCHED THEN
INSERT (UserID,SettingsName,PropertyName,PropertyValue)
VALUES (source.UserID,source.SettingsName,source.PropertyName,source.PropertyValue);

DECLARE @HtmlBody nvarchar(MAX)

Set @HtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Automation Active User Request Outcome</title>
    <style type=""text/css"">
        .Summary {
            background-color: ##ffffff;
            padding: 5px;
            font-family: Tahoma;
            font-size: 9pt;
        }

        .Summary .Header {
            padding: 10px 0px 10px 10px;
            font-size: 16pt;
            background-color: ##E5F2FF;
            color: ##1F4978;
            border-bottom: solid 2px ##86B9F7;
        }

        .Summary A {
            color: ##0153A4;
        }

        .Summary H2 {
            font-size: 1.3em;
            color: ##1F4978;
        }

        .Summary TABLE {
            border: solid 1px ##e5e5e5;
            border-collapse: collapse;
            width: 100%;
            margin-top: 8px;
        }

        .Summary TH,
        .Summary TD.Label {
            padding: 8px;
            font-size: 8pt;
            font-weight: bold;
            background-color: ##f5f5f5;
            border: solid 1px ##e5e5e5;
        }

        .Summary TD {
            padding: 8px;
            font-size: 9pt;
            border: solid 1px ##e5e5e5;
        }

        .Summary TR:nth-child(even) {
            background-color: ##f9f9f9;
        }

        .SummaryBox {
            background-color: ##f5f5f5;
            padding: 10px;
            margin: 12px 0;
            border: solid 1px ##e5e5e5;
        }

        .KeyValueList {
            margin-top: 6px;
        }

        .KeyValueItem {
            padding: 4px 0;
        }

        .FooterText {
            margin-top: 20px;
            font-size: 8pt;
            color: ##666;
        }

        .FooterSignature {
            margin-top: 20px;
            font-weight: bold;
        }
    </style>
</head>

<body>
    <div class=""Summary"">

        <div class=""Header"">
            Automation Active User Request Decision
        </div>

        <p>
            Hello <strong>#UserFirstName#</strong>,
        </p>

        <p>
            The <strong>#RequestType#</strong> request submitted via external automation <strong>#RequestSource#</strong> 
            has been <strong>#RequestStatus#</strong>.
        </p>

        <table>
           <tr>
                <td class=""Label"">Requested User</td>
                <td>#RequestedFullName# (#RequestedEmail#)</td>
            </tr>
            <tr>
                <td class=""Label"">Organization</td>
                <td>#OrganizationName#</td>
            </tr>
            <tr>
                <td class=""Label"">Date Submitted</td>
                <td>#SubmittedDate#</td>
            </tr>
            <tr>
                <td class=""Label"">Submitted By</td>
                <td>#AuthorizerFullName#</td>
            </tr>
        </table>

        <!-- REJECTED BLOCK -->
        <ad:if test=""#IsRejected#"">
            <div class=""SummaryBox"">
                <strong>Rejection Reason:</strong><br />
                #RejectionReason#
            </div>
        </ad:if>

        <!-- USER PROPERTIES BLOCK -->
        <ad:if test=""#ShowUserProperties#"">
            <div class=""SummaryBox"">
                <strong>Requested User Details:</strong>

                <table>
                    <thead>
                        <tr>
                            <th>Property Name</th>
                            <th>Property Value</th>
                        </tr>
                    </thead>

                    <tbody>
                        <ad:foreach collection=""#UserProperties#"" var=""prop"">
                            <tr>
                                <td>#prop.Key#</td>
                                <td>#prop.Value#</td>
                            </tr>
                        </ad:foreach>
                    </tbody>
                </table>
            </div>
        </ad:if>

        <p class=""FooterText"">
            If you require assistance during our business hours, which are Monday through Friday
            from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat
            service for a prompt escalation of your ticket. If you need immediate assistance outside
            of these hours, please send an email to ebox@sytera.example and our on-call team will
            respond as soon as possible. We appreciate your business and thank you for choosing
            SyteRa.
        </p>

        <p class=""FooterSignature"">
            The SyteRa Team<br />
            1-800-555-0199
        </p>

    </div>
</body>
</html>';

UPDATE dbo.UserSettings
SET PropertyValue = @HtmlBody
WHERE UserID = 1
AND SettingsName = N'AutomationActiveUserRequestOutcomeNotificationLetter'
AND PropertyName = N'HtmlBody';

IF @@ROWCOUNT = 0
BEGIN
INSERT INTO dbo.UserSettings (UserID,SettingsName,PropertyName,PropertyValue)
VALUES (1,N'AutomationActiveUserRequestOutcomeNotificationLetter',N'HtmlBody',@HtmlBody);
END

DECLARE @TextBody nvarchar(MAX)
Set @TextBody = N'Hello #UserFirstName#,

Your **#RequestType#** request submitted via external automation **#RequestSource#** has been **#RequestStatus#**.

Requested User: #RequestedFullName# (#RequestedEmail#)
Organization: #OrganizationName#
Date Submitted: #SubmittedDate#
Authorized By: #AuthorizerFullName#

<ad:if test=""#IsRejected#"">
Rejection Reason:
#RejectionReason#
</ad:if>

<ad:if test=""#ShowUserProperties#"">
Requested User Details:
<ad:foreach collection=""#UserProperties#"" var=""prop"" index=""i"">
- #prop.Key#: #prop.Value#
</ad:foreach>
</ad:if>

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-0100 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to ebox@sytera.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.

The SyteRa Team  
1-800-555-0199';

UPDATE dbo.UserSettings
SET PropertyValue = @TextBody
WHERE UserID = 1
AND SettingsName = N'AutomationActiveUserRequestOutcomeNotificationLetter'
AND PropertyName = N'TextBody';

IF @@ROWCOUNT = 0
BEGIN
INSERT INTO dbo.UserSettings (UserID,SettingsName,PropertyName,PropertyValue)
VALUES (1,N'AutomationActiveUserRequestOutcomeNotificationLetter',N'TextBody',@TextBody);
END
" );
		}

		/// <summary>
		/// Down does nothing, so rolling back past 4691 leaves all three templates in
		/// dbo.UserSettings.
		/// </summary>
		public override void Down()
		{
		}
	}
}
