/*
 * Up adds the ActivationDate and ScheduledDisableDate columns to PendingActiveUserRequests as
 * nullable DateTimeOffset, then calls three private writers that each send one T-SQL batch through
 * Execute.Sql. Each batch fills an HtmlBody and a TextBody variable and stores them in
 * dbo.UserSettings, keyed by UserID 1, the letter's SettingsName and the PropertyName HtmlBody or
 * TextBody. The only state the writers share is that table. Each body uses #Name# placeholders
 * plus ad:if and ad:foreach blocks, and the sending code fills them. The SQL sits in C# verbatim
 * strings, so each doubled quote reaches SQL Server as one quote. Any apostrophe added to a body
 * must be written twice, or it ends the N'...' literal and the whole batch fails.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Migration 4808 adds two nullable date columns to PendingActiveUserRequests and rewrites the
    /// three automation user request mail templates stored as system settings for UserID 1. Every
    /// step checks before it writes or overwrites in place, so running Up on a database that
    /// already has the columns or the template rows leaves them in the same state rather than
    /// failing.
    /// </summary>
    [Migration(4808, "Add Activation/Scheduled Disable dates to automation user requests and mail templates")]
    public class Migration4808 : Migration
    {
        /// <summary>
        /// Column creation comes before the template updates, though the SQL scripts do not read
        /// the new columns. The templates only refer to the dates through the #ActivationDate#,
        /// #ScheduledDisableDate#, #HasActivationDate# and #HasScheduledDisableDate# placeholders,
        /// which the code that fills the templates has to supply.
        /// </summary>
        public override void Up()
        {
            // The existence check keeps the migration from failing with a duplicate column error
            // when ActivationDate was already added by hand or by an earlier partial run.
            if (!Schema.Table("PendingActiveUserRequests").Column("ActivationDate").Exists())
            {
                // Nullable is required because rows already in the table get no value and requests
                // without an activation date must stay valid. DateTimeOffset keeps the offset of
                // the submitted time, so a date sent from another time zone is not shifted on
                // storage.
                Create.Column("ActivationDate").OnTable("PendingActiveUserRequests").AsDateTimeOffset().Nullable();
            }

            // Same guard as ActivationDate. Each column is checked on its own so a database
            // holding only one of the two still gets the other.
            if (!Schema.Table("PendingActiveUserRequests").Column("ScheduledDisableDate").Exists())
            {
                // Nullable for the same reason as ActivationDate. A null value means no disable is
                // scheduled, and the templates hide the row through #HasScheduledDisableDate#.
                Create.Column("ScheduledDisableDate").OnTable("PendingActiveUserRequests").AsDateTimeOffset().Nullable();
            }

            // The three template writers are independent and each upserts its own SettingsName, so
            // their order does not matter and any one can be rerun alone.
            UpdateAutomationActiveUserRequestNotificationLetterTemplate();
            // Each writer is a separate Execute.Sql call, so its DECLARE statements are scoped to
            // its own batch. That is why all three can reuse the names @HtmlBody and @TextBody
            // without a redeclaration error. Merging two writers into one SQL string would need
            // the variables renamed or declared once. The decision letter greets #UserFirstName#
            // and names the request's status and authorizer through #RequestStatus# and
            // #AuthorizerFullName#. It reads its property rows from #UserProperties#, not
            // #Details#, so the code that fills it has to supply that collection under that name.
            UpdateAutomationActiveUserRequestDecisionNotificationLetterTemplate();
            // The outcome letter reads the same values as the decision letter: #UserFirstName#,
            // #RequestType#, #RequestSource#, #RequestStatus#, #RequestedFullName#,
            // #RequestedEmail#, #OrganizationName#, #SubmittedDate#, #AuthorizerFullName#,
            // #RejectionReason#, the two date values with their Has flags, #IsRejected#,
            // #ShowUserProperties# and #UserProperties#. Renaming any placeholder in one letter
            // means renaming it in both bodies of that letter, the HtmlBody and the TextBody.
            // Otherwise the HTML and text mails for one event show different content.
            UpdateAutomationActiveUserRequestOutcomeNotificationLetterTemplate();
        }

        private void UpdateAutomationActiveUserRequestNotificationLetterTemplate()
        {
            // Each UPDATE is checked with @@ROWCOUNT right after it runs. Putting any statement
            // between the UPDATE and the IF would reset the count and cause duplicate inserts.
            Execute.Sql(@"DECLARE @HtmlBody nvarchar(MAX)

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

            <ad:if test=""#HasActivationDate#"">
            <tr>
                <td class=""Label"">Activation Date</td>
                <td>#ActivationDate#</td>
            </tr>
            </ad:if>

            <ad:if test=""#HasScheduledDisableDate#"">
            <tr>
                <td class=""Label"">Scheduled Disable Date</td>
                <td>#ScheduledDisableDate#</td>
            </tr>
            </ad:if>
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
            from 8:30 AM to 5:30 PM, please contact us at 555-010-0147 option 2, or use our chat
            service for a prompt escalation of your ticket. If you need immediate assistance outside
            of these hours, please send an email to support@helpdesk.example and our on-call team will
            respond as soon as possible. We appreciate your business and thank you for choosing
            SyteRa.
        </p>

        <p class=""FooterSignature"">
            The SyteRa Team<br />
            1-555-010-0199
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

A new **#RequestType#** request has been submitted via external automation **#RequestSource#** and requires your approval.

Requested User: #RequestedFullName# (#RequestedEmail#)
Organization: #OrganizationName#
Date Submitted: #SubmittedDate#
<ad:if test=""#HasActivationDate#"">
Activation Date: #ActivationDate#
</ad:if>
<ad:if test=""#HasScheduledDisableDate#"">
Scheduled Disable Date: #ScheduledDisableDate#
</ad:if>

Requested Details:
<ad:foreach collection=""#Details#"" var=""prop"" index=""i"">
- #prop.Key#: #prop.Value#
</ad:foreach>

Click the link below to review and take action:
#ApprovalLink#

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-010-0147 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to support@helpdesk.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.

The SyteRa Team
1-555-010-0199';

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
");
        }

        /// <summary>
        /// Writes the decision letter sent to the requesting user once an authorizer acts on the
        /// request. Apart from the dates, it shows the rejection reason only under #IsRejected# and
        /// the property table only under #ShowUserProperties#, so both flags must be supplied or
        /// those blocks follow whatever the template engine does with an unset test. It uses the
        /// same UPDATE then INSERT pattern on UserID 1, keyed by SettingsName and PropertyName.
        /// </summary>
        private void UpdateAutomationActiveUserRequestDecisionNotificationLetterTemplate()
        {
            // The HtmlBody and TextBody writes run in one batch and each depends on the @@ROWCOUNT
            // of its own UPDATE. Keep each IF directly after its UPDATE.
            Execute.Sql(@"DECLARE @HtmlBody nvarchar(MAX)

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

            <ad:if test=""#HasActivationDate#"">
            <tr>
                <td class=""Label"">Activation Date</td>
                <td>#ActivationDate#</td>
            </tr>
            </ad:if>

            <ad:if test=""#HasScheduledDisableDate#"">
            <tr>
                <td class=""Label"">Scheduled Disable Date</td>
                <td>#ScheduledDisableDate#</td>
            </tr>
            </ad:if>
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
            from 8:30 AM to 5:30 PM, please contact us at 555-010-0147 option 2, or use our chat
            service for a prompt escalation of your ticket. If you need immediate assistance outside
            of these hours, please send an email to support@helpdesk.example and our on-call team will
            respond as soon as possible. We appreciate your business and thank you for choosing
            SyteRa.
        </p>

        <p class=""FooterSignature"">
            The SyteRa Team<br />
            1-555-010-0199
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
<ad:if test=""#HasActivationDate#"">
Activation Date: #ActivationDate#
</ad:if>
<ad:if test=""#HasScheduledDisableDate#"">
Scheduled Disable Date: #ScheduledDisableDate#
</ad:if>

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

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-010-0147 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to support@helpdesk.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.

The SyteRa Team
1-555-010-0199';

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
");
        }

        /// <summary>
        /// Writes the outcome letter. It uses the same placeholders and conditional blocks as the
        /// decision letter, and adds a fixed row that shows #AuthorizerFullName#. The upsert is
        /// keyed on AutomationActiveUserRequestOutcomeNotificationLetter for UserID 1, so rerunning
        /// replaces both bodies instead of adding rows.
        /// </summary>
        private void UpdateAutomationActiveUserRequestOutcomeNotificationLetterTemplate()
        {
            // The same single-batch pattern with @@ROWCOUNT checks applies here. Strings are
            // declared as nvarchar(MAX) and N-prefixed literals, so long bodies are not cut short
            // and non-ASCII text survives.
            Execute.Sql(@"DECLARE @HtmlBody nvarchar(MAX)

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

            <ad:if test=""#HasActivationDate#"">
            <tr>
                <td class=""Label"">Activation Date</td>
                <td>#ActivationDate#</td>
            </tr>
            </ad:if>

            <ad:if test=""#HasScheduledDisableDate#"">
            <tr>
                <td class=""Label"">Scheduled Disable Date</td>
                <td>#ScheduledDisableDate#</td>
            </tr>
            </ad:if>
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
            from 8:30 AM to 5:30 PM, please contact us at 555-010-0147 option 2, or use our chat
            service for a prompt escalation of your ticket. If you need immediate assistance outside
            of these hours, please send an email to support@helpdesk.example and our on-call team will
            respond as soon as possible. We appreciate your business and thank you for choosing
            SyteRa.
        </p>

        <p class=""FooterSignature"">
            The SyteRa Team<br />
            1-555-010-0199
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
<ad:if test=""#HasActivationDate#"">
Activation Date: #ActivationDate#
</ad:if>
<ad:if test=""#HasScheduledDisableDate#"">
Scheduled Disable Date: #ScheduledDisableDate#
</ad:if>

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

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-010-0147 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to support@helpdesk.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing SyteRa.

The SyteRa Team
1-555-010-0199';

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
");
        }

        /// <summary>
        /// Down is empty, so rolling back leaves both columns and all rewritten template rows in
        /// place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
