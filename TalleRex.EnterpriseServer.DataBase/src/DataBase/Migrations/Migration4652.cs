/*
 * Adds database tables for external automation connectors and for active-user requests that wait
 * for a decision, then seeds default settings for two notification letters. Up runs four steps in
 * a fixed order. First it creates the connector table and a child table of redirect URIs joined by
 * a cascading foreign key. Next it creates the pending-request table, with foreign keys into the
 * existing ServiceItems and Users tables. Last, two raw SQL scripts insert letter settings rows
 * into UserSettings. Every step first checks for an existing table, constraint or settings row, so
 * a database that already holds some of these objects gets only the missing ones, with no failure
 * and no duplicate rows.
 */
using System;
using System.Data;
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// FluentMigrator runs migrations in ascending version order and records 4652 in its version
	/// table once Up succeeds, so on a given database this class runs once. The ServiceItems, Users
	/// and UserSettings tables it refers to must already exist when it runs.
	/// </summary>
	[Migration(4652, "#13233 [Active Users] Power Automate & Zapier Integration – Active User Automation")]
	public class Migration4652 : Migration
	{
		/// <summary>
		/// The order of the four calls matters only where tables refer to each other. Each creation
		/// method adds its tables before the foreign keys that need them. The two letter methods
		/// touch only UserSettings and could run at any point.
		/// </summary>
		public override void Up()
		{
			// Creates the parent connector table before the redirect-URI table and its foreign
			// key, because the key's target must already exist.
			CreatePowerAutomateClients();
			// Needs ServiceItems.ItemID and Users.UserID to exist, because the foreign keys added
			// here point at those columns.
			CreatePendingActiveUserRequestsTable();
			// Seeds the settings for the letter that reports a decision on a request. All of its
			// rows go under the SettingsName
			// AutomationActiveUserRequestDecisionNotificationLetter.
			AddAutomationActiveUserRequestDecisionNotificationLetterTemplate();
			// Seeds the settings for the letter that asks for approval of a new request. It uses
			// the same property names as the decision letter, under its own SettingsName.
			AddAutomationActiveUserRequestOutcomeNotificationLetterTemplate();
		}

		/// <summary>
		/// Creates the connector store as two tables. AutomationConnectors holds one row per
		/// client. AutomationConnectorRedirectUris holds any number of redirect URIs per client
		/// row. Each table and the foreign key has its own existence check, so a partly applied
		/// schema is completed without touching what is already there.
		/// </summary>
		private void CreatePowerAutomateClients()
		{
			// The check looks only at the table name. If a table with this name exists but has
			// other columns, it is left as it is and no column is added or changed.
			if (!Schema.Table("AutomationConnectors").Exists())
			{
				// Provider is stored as a plain integer. ClientId is a string of up to 256
				// characters, and ClientSecretHash holds up to 512. IsActive defaults to true, so
				// an insert that leaves it out gives an active connector.
				Create.Table("AutomationConnectors")
					.WithColumn("Id").AsInt32().PrimaryKey().Identity()
					.WithColumn("Provider").AsInt32().NotNullable()
					.WithColumn("ClientId").AsString(256).NotNullable()
					.WithColumn("ClientSecretHash").AsString(512).NotNullable()
					.WithColumn("IsActive").AsBoolean().NotNullable().WithDefaultValue(true);
			}

			// This is checked apart from the parent table, so the child table is still created
			// when AutomationConnectors came from an earlier run.
			if (!Schema.Table("AutomationConnectorRedirectUris").Exists())
			{
				// ClientId here is an integer that holds AutomationConnectors.Id, the identity
				// key, not the string ClientId column of that table. No unique constraint is
				// added, so the same URI may be stored more than once for one client.
				Create.Table("AutomationConnectorRedirectUris")
					.WithColumn("Id").AsInt32().PrimaryKey().Identity()
					.WithColumn("ClientId").AsInt32().NotNullable()
					.WithColumn("RedirectUri").AsString(512).NotNullable();
			}

			// The constraint is looked up by this exact name. A foreign key under any other name
			// does not stop this one from being created.
			if (!Schema.Table("AutomationConnectorRedirectUris").Constraint("FK_AutomationConnectorRedirectUris_Client").Exists())
			{
				// Cascade delete means that removing a row from AutomationConnectors also removes
				// all of its redirect URI rows. A connector can therefore be deleted without first
				// clearing its children.
				Create.ForeignKey("FK_AutomationConnectorRedirectUris_Client")
					.FromTable("AutomationConnectorRedirectUris").ForeignColumn("ClientId")
					.ToTable("AutomationConnectors").PrimaryColumn("Id")
					.OnDelete(Rule.Cascade);
			}
		}

		/// <summary>
		/// Creates the table of active-user requests that wait to be processed. Three foreign keys
		/// tie each request to a service item, to the user who submitted it and, optionally, to the
		/// user who processed it. The table and each key are guarded on their own, so any piece
		/// already present is skipped.
		/// </summary>
		private void CreatePendingActiveUserRequestsTable()
		{
			// As with the connector tables, only the table name is checked. An existing table of
			// this name keeps its current columns.
			if (!Schema.Table("PendingActiveUserRequests").Exists())
			{
				// Type, Source and Status are stored as integers. Status defaults to 0 and
				// CreatedDate defaults to the server's current UTC time, so an insert may leave
				// out both. Payload is sized to int.MaxValue so the provider uses its largest
				// string type. Email, ProcessedDate and ProcessedByUserId accept null, so a row
				// can be stored before they are known.
				Create.Table("PendingActiveUserRequests")
					.WithColumn("Id").AsInt32().PrimaryKey().Identity()
					.WithColumn("Type").AsInt32().NotNullable()
					.WithColumn("OrganizationId").AsInt32().NotNullable()          // ItemID of the organization service item
					.WithColumn("Username").AsString(256).NotNullable()
					.WithColumn("Email").AsString(256).Nullable()
					.WithColumn("Source").AsInt32().NotNullable()
					.WithColumn("Payload").AsString(int.MaxValue).NotNullable()
					.WithColumn("SubmittedByUserId").AsInt32().NotNullable()
					.WithColumn("CreatedDate").AsDateTimeOffset().NotNullable().WithDefaultValue(SystemMethods.CurrentUTCDateTime)
					.WithColumn("Status").AsInt32().NotNullable().WithDefaultValue(0)
					.WithColumn("ProcessedDate").AsDateTimeOffset().Nullable()
					.WithColumn("ProcessedByUserId").AsInt32().Nullable();
			}

			// This is the only key into ServiceItems. OrganizationId is not nullable, so every
			// request must name an existing ItemID.
			if (!Schema.Table("PendingActiveUserRequests").Constraint("FK_PendingActiveUserRequests_Organization").Exists())
			{
				// No delete rule is given, so the database default applies. On SQL Server that is
				// no action: deleting a ServiceItems row fails while a request still refers to it.
				Create.ForeignKey("FK_PendingActiveUserRequests_Organization")
					.FromTable("PendingActiveUserRequests").ForeignColumn("OrganizationId")
					.ToTable("ServiceItems").PrimaryColumn("ItemID");
			}

			// The submitter column is not nullable, so each insert must carry the UserID of an
			// existing user.
			if (!Schema.Table("PendingActiveUserRequests").Constraint("FK_PendingActiveUserRequests_SubmittedByUser").Exists())
			{
				// No delete rule is given here either, so a user who submitted requests cannot be
				// deleted while those rows remain.
				Create.ForeignKey("FK_PendingActiveUserRequests_SubmittedByUser")
					.FromTable("PendingActiveUserRequests").ForeignColumn("SubmittedByUserId")
					.ToTable("Users").PrimaryColumn("UserID");
			}

			// ProcessedByUserId is nullable, and a foreign key is not checked for a null value.
			// Unprocessed rows therefore pass, and the key applies only once a processor's UserID
			// is filled in.
			if (!Schema.Table("PendingActiveUserRequests").Constraint("FK_PendingActiveUserRequests_ProcessedByUser").Exists())
			{
				// This second key to Users has its own constraint name, so the submitter and
				// processor links can be checked and dropped separately.
				Create.ForeignKey("FK_PendingActiveUserRequests_ProcessedByUser")
					.FromTable("PendingActiveUserRequests").ForeignColumn("ProcessedByUserId")
					.ToTable("Users").PrimaryColumn("UserID");
			}
		}

		/// <summary>
		/// Inserts the default settings for the decision letter as UserSettings rows under UserID
		/// 1. There is one row per property: CC, From, EnableLetter, ResellerReport, Priority,
		/// AipLabelId, Subject, HtmlBody and TextBody. The properties are written as a single T-SQL
		/// script, and each one is inserted only when no row for that user, settings name and
		/// property already exists. Rerunning the script adds nothing, and values already stored
		/// are kept.
		/// </summary>
		private void AddAutomationActiveUserRequestDecisionNotificationLetterTemplate()
		{
			// The GO lines split the script into batches. The body variable is declared, assigned
			// and used in the same batch because a T-SQL variable does not outlive its batch. The
			// doubled quotes in the C# verbatim string reach SQL Server as single quotes. Text
			// between hash signs, such as #RequestType#, is written into the stored template as
			// is. The ad:if blocks show the rejection reason when #IsRejected# is set and the
			// property table, looped over #UserProperties#, when #ShowUserProperties# is set.
			Execute.Sql(@"IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestDecisionNotificationLetter' AND [PropertyName] = N'CC')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'AutomationActiveUserRequestDecisionNotificationLetter', N'CC', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestDecisionNotificationLetter' AND [PropertyName] = N'From')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'AutomationActiveUserRequestDecisionNotificationLetter', N'From', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestDecisionNotificationLetter' AND [PropertyName] = N'EnableLetter')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'AutomationActiveUserRequestDecisionNotificationLetter', N'EnableLetter', 'True');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestDecisionNotificationLetter' AND [PropertyName] = N'ResellerReport')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'AutomationActiveUserRequestDecisionNotificationLetter', N'ResellerReport', 'False');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestDecisionNotificationLetter' AND [PropertyName] = N'Priority')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'AutomationActiveUserRequestDecisionNotificationLetter', N'Priority', 'Normal');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestDecisionNotificationLetter' AND [PropertyName] = N'AipLabelId')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'AutomationActiveUserRequestDecisionNotificationLetter', N'AipLabelId', '');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestDecisionNotificationLetter' AND [PropertyName] = N'Subject')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'AutomationActiveUserRequestDecisionNotificationLetter', N'Subject', N'Your #RequestType# request has been #Status#');
END
GO

DECLARE @AutomationActiveUserRequestDecisionNotificationLetterHtmlBody nvarchar(MAX)

Set @AutomationActiveUserRequestDecisionNotificationLetterHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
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
            Hello <strong>#AuthorizerFirstName#</strong>,
        </p>

        <p>
            Your <strong>#RequestType#</strong> request submitted via external automation
            (Power Automate / Zapier) has been <strong>#RequestStatus#</strong>.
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
            from 8:30 AM to 5:30 PM, please contact us at 555-010-0199 option 2, or use our chat
            service for a prompt escalation of your ticket. If you need immediate assistance outside
            of these hours, please send an email to oncall@brightline.example and our on-call team will
            respond as soon as possible. We appreciate your business and thank you for choosing
            Brightline Hosting.
        </p>

        <p class=""FooterSignature"">
            The Brightline Hosting Team<br />
            1-800-555-0123
        </p>

    </div>
</body>
</html>';

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestDecisionNotificationLetter' AND [PropertyName]= N'HtmlBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'AutomationActiveUserRequestDecisionNotificationLetter', N'HtmlBody', @AutomationActiveUserRequestDecisionNotificationLetterHtmlBody)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestDecisionNotificationLetter' AND [PropertyName]= N'TextBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'AutomationActiveUserRequestDecisionNotificationLetter', N'TextBody', N'Hello #AuthorizerFirstName#,

Your **#RequestType#** request submitted via external automation (Power Automate / Zapier) has been **#RequestStatus#**.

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

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-010-0199 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to oncall@brightline.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing Brightline Hosting.

The Brightline Hosting Team  
1-800-555-0123')
END
GO
");
		}

		/// <summary>
		/// Inserts the default settings for the approval-request letter. It uses the same nine
		/// property names, the same UserID 1 and the same guard on every insert as the decision
		/// letter, but a different SettingsName. Both letters can therefore be stored side by side
		/// and edited separately.
		/// </summary>
		private void AddAutomationActiveUserRequestOutcomeNotificationLetterTemplate()
		{
			// The batch layout matches the decision script, with the body variable declared,
			// assigned and inserted within one batch. The Subject here reads as a request for
			// approval. The HTML body has no conditional blocks: it always renders a property
			// table looped over #Details# and then the #ApprovalLink# placeholder. The text body
			// lists #Details# the same way and ends with #ApprovalLink#.
			Execute.Sql(@"IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestOutcomeNotificationLetter' AND [PropertyName] = N'CC')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'AutomationActiveUserRequestOutcomeNotificationLetter', N'CC', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestOutcomeNotificationLetter' AND [PropertyName] = N'From')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'AutomationActiveUserRequestOutcomeNotificationLetter', N'From', 'support@HostingCompany.com');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestOutcomeNotificationLetter' AND [PropertyName] = N'EnableLetter')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'AutomationActiveUserRequestOutcomeNotificationLetter', N'EnableLetter', 'True');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestOutcomeNotificationLetter' AND [PropertyName] = N'ResellerReport')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'AutomationActiveUserRequestOutcomeNotificationLetter', N'ResellerReport', 'False');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestOutcomeNotificationLetter' AND [PropertyName] = N'Priority')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'AutomationActiveUserRequestOutcomeNotificationLetter', N'Priority', 'Normal');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestOutcomeNotificationLetter' AND [PropertyName] = N'AipLabelId')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'AutomationActiveUserRequestOutcomeNotificationLetter', N'AipLabelId', '');
END
GO

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestOutcomeNotificationLetter' AND [PropertyName] = N'Subject')
BEGIN
	INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'AutomationActiveUserRequestOutcomeNotificationLetter', N'Subject', N'#RequestType# Request – Approval Required');
END
GO

DECLARE @AutomationActiveUserRequestOutcomeNotificationLetterHtmlBody nvarchar(MAX)

Set @AutomationActiveUserRequestOutcomeNotificationLetterHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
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
            Hello <strong>#AuthorizerFirstName#</strong>,
        </p>

        <p>
            A new <strong>#RequestType#</strong> request has been submitted via external automation
            (Power Automate / Zapier) and requires your approval.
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
            from 8:30 AM to 5:30 PM, please contact us at 555-010-0199 option 2, or use our chat
            service for a prompt escalation of your ticket. If you need immediate assistance outside
            of these hours, please send an email to oncall@brightline.example and our on-call team will
            respond as soon as possible. We appreciate your business and thank you for choosing
            Brightline Hosting.
        </p>

        <p class=""FooterSignature"">
            The Brightline Hosting Team<br />
            1-800-555-0123
        </p>

    </div>
</body>
</html>';

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestOutcomeNotificationLetter' AND [PropertyName]= N'HtmlBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'AutomationActiveUserRequestOutcomeNotificationLetter', N'HtmlBody', @AutomationActiveUserRequestOutcomeNotificationLetterHtmlBody)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'AutomationActiveUserRequestOutcomeNotificationLetter' AND [PropertyName]= N'TextBody' )
BEGIN
	INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'AutomationActiveUserRequestOutcomeNotificationLetter', N'TextBody', N'Hello #AuthorizerFirstName#,

Your **#RequestType#** request submitted via external automation (Power Automate / Zapier) has been **#RequestStatus#**.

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

If you require assistance during our business hours, which are Monday through Friday from 8:30 AM to 5:30 PM, please contact us at 555-010-0199 option 2, or use our chat service for a prompt escalation of your ticket. If you need immediate assistance outside of these hours, please send an email to oncall@brightline.example and our on-call team will respond as soon as possible. We appreciate your business and thank you for choosing Brightline Hosting.

The Brightline Hosting Team  
1-800-555-0123')
END
GO
");
		}

		public override void Down()
		{
		}
	}
}
