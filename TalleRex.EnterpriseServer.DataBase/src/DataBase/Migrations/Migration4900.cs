/*
 * Stores the alert letter the protection monitor sends, with its settings and its HTML and
 * plain-text bodies, as dbo.UserSettings rows under UserID 1 and SettingsName
 * M365BackupProtectionAlertLetter. Up first merges the scalar properties, then upserts each body
 * through a variable: an UPDATE, followed by an INSERT when nothing was updated. Both bodies use
 * the same #Name# placeholders and nested ad:foreach loops over organizations and each
 * organization's findings, so either can be filled from the same data. Down deletes every property
 * under that settings name.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// 16230: the mail the protection monitor sends when it catches a tenant whose data stopped
    /// being backed up.
    /// Re-run safe: the settings are merged and the templates are upserted.
    /// </summary>
    [Migration(4900, "#16230: Microsoft 365 Backup protection alert mail template")]
    public class Migration4900 : Migration
    {
        /// <summary>
        /// Stylesheet for the alert letter; the verbatim string turns each doubled double quote
        /// into one. Colours are written with ## as in the bodies Up stores, where a single # marks
        /// placeholders such as #CriticalCount#.
        /// </summary>
        private const string Style = @"    <style type=""text/css"">
        .Summary { background-color: ##ffffff; padding: 5px; font-family: Tahoma; font-size: 9pt; }
        .Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
        .Summary A { color: ##0153A4; }
        .Summary TABLE { border: solid 1px ##e5e5e5; border-collapse: collapse; width: 100%; margin-top: 8px; }
        .Summary TD.Label { padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: solid 1px ##e5e5e5; }
        .Summary TD { padding: 8px; font-size: 9pt; border: solid 1px ##e5e5e5; }
        /* One band style for every organization in the alert: severity is stated on each
           finding line, so the border is a separator rather than a severity signal.
           NOTE: this CSS is emitted inside a SQL string literal - never put a quote mark in here. */
        .Critical { border-left: solid 4px ##C00000; padding-left: 10px; margin: 12px 0; }
        .FooterText { margin-top: 20px; font-size: 8pt; color: ##666; }
        .FooterSignature { margin-top: 20px; font-weight: bold; }
    </style>";

        /// <summary>
        /// HTML signature block, the same closing lines that end the HTML body stored by Up.
        /// </summary>
        private const string HtmlFooter = @"        <p class=""FooterSignature"">
            The SyteRa Team<br />
            1-800-555-0100
        </p>";

        /// <summary>
        /// Plain-text signature with its two lines joined by CRLF; the text body stored by Up ends
        /// with the same two lines.
        /// </summary>
        private const string TextFooter = "The SyteRa Team\r\n1-800-555-0100";

        /// <summary>
        /// Applies the migration
        /// </summary>
        public override void Up()
        {
            // WHEN MATCHED overwrites, so re-running resets From, Subject, Priority and the other
            // properties here, discarding later edits. With counts of 2 and 1, the subject ends 2
            // critical, 1 warning. The bodies are written through nvarchar(MAX) variables instead,
            // each as an UPDATE and then an INSERT guarded by @@ROWCOUNT, which must be read right
            // after the UPDATE. On a fresh database the UPDATE touches 0 rows and the INSERT runs;
            // on a second run it touches 1 and the INSERT is skipped. With no GO in the script,
            // both variables stay in scope.
            this.Execute.Sql(@"MERGE dbo.UserSettings AS target
USING (VALUES
(1,N'M365BackupProtectionAlertLetter',N'CC',N''),
(1,N'M365BackupProtectionAlertLetter',N'From',N'help@mail.example'),
(1,N'M365BackupProtectionAlertLetter',N'EnableLetter',N'True'),
(1,N'M365BackupProtectionAlertLetter',N'ResellerReport',N'False'),
(1,N'M365BackupProtectionAlertLetter',N'Priority',N'High'),
(1,N'M365BackupProtectionAlertLetter',N'AipLabelId',N''),
(1,N'M365BackupProtectionAlertLetter',N'Subject',N'Microsoft 365 Backup alert - #CriticalCount# critical, #WarningCount# warning')
) AS source(UserID,SettingsName,PropertyName,PropertyValue)
ON target.UserID = source.UserID AND target.SettingsName = source.SettingsName AND target.PropertyName = source.PropertyName
WHEN MATCHED THEN UPDATE SET PropertyValue = source.PropertyValue
WHEN NOT MATCHED THEN INSERT (UserID,SettingsName,PropertyName,PropertyValue) VALUES (source.UserID,source.SettingsName,source.PropertyName,source.PropertyValue);

DECLARE @HtmlBody nvarchar(MAX)
Set @HtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Microsoft 365 Backup alert</title>
    <style type=""text/css"">
        .Summary { background-color: ##ffffff; padding: 5px; font-family: Tahoma; font-size: 9pt; }
        .Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
        .Summary A { color: ##0153A4; }
        .Summary TABLE { border: solid 1px ##e5e5e5; border-collapse: collapse; width: 100%; margin-top: 8px; }
        .Summary TD.Label { padding: 8px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; border: solid 1px ##e5e5e5; }
        .Summary TD { padding: 8px; font-size: 9pt; border: solid 1px ##e5e5e5; }
        /* One band style for every organization in the alert: severity is stated on each
           finding line, so the border is a separator rather than a severity signal.
           NOTE: this CSS is emitted inside a SQL string literal - never put a quote mark in here. */
        .Critical { border-left: solid 4px ##C00000; padding-left: 10px; margin: 12px 0; }
        .FooterText { margin-top: 20px; font-size: 8pt; color: ##666; }
        .FooterSignature { margin-top: 20px; font-weight: bold; }
    </style>
</head>
<body>
    <div class=""Summary"">
        <div class=""Header"">Microsoft 365 Backup - protection alert</div>
        <p>
            <strong>#CriticalCount#</strong> organization(s) have data that is <strong>not being backed up</strong>,
            and <strong>#WarningCount#</strong> have coverage that is drifting,
            out of <strong>#CheckedCount#</strong> checked at #CheckedDateTime#.
        </p>
        <p class=""FooterText"">
            A backup service that reports healthy is not the same as data being protected: protection
            policies can be inactive while every service-level indicator is green.
        </p>

        <ad:foreach collection=""#Organizations#"" var=""Organization"" index=""i"">
        <div class=""Critical"">
            <h3>#Organization.OrganizationName#</h3>
            <table>
                <tr><td class=""Label"">Service</td><td>#Organization.ServiceStatus# / #Organization.DisableReason#</td></tr>
                <tr><td class=""Label"">Protected now</td><td>#Organization.ProtectedUnits# of #Organization.TotalUnits#</td></tr>
                <tr><td class=""Label"">Previously</td><td>#Organization.PreviousProtection#</td></tr>
            </table>
            <ul>
            <ad:foreach collection=""#Organization.Findings#"" var=""Finding"" index=""j"">
                <li><strong>#Finding.Severity#</strong> - #Finding.Message#</li>
            </ad:foreach>
            </ul>
        </div>
        </ad:foreach>

        <p class=""FooterSignature"">
            The SyteRa Team<br />
            1-800-555-0100
        </p>
    </div>
</body>
</html>';

UPDATE dbo.UserSettings SET PropertyValue = @HtmlBody WHERE UserID = 1 AND SettingsName = N'M365BackupProtectionAlertLetter' AND PropertyName = N'HtmlBody';
IF @@ROWCOUNT = 0 INSERT INTO dbo.UserSettings (UserID,SettingsName,PropertyName,PropertyValue) VALUES (1,N'M365BackupProtectionAlertLetter',N'HtmlBody',@HtmlBody);

DECLARE @TextBody nvarchar(MAX)
Set @TextBody = N'Microsoft 365 Backup - protection alert

#CriticalCount# organization(s) have data that is NOT being backed up, and #WarningCount# have
coverage that is drifting, out of #CheckedCount# checked at #CheckedDateTime#.

A backup service that reports healthy is not the same as data being protected: protection policies
can be inactive while every service-level indicator is green.

<ad:foreach collection=""#Organizations#"" var=""Organization"" index=""i"">
#Organization.OrganizationName#
  Service:       #Organization.ServiceStatus# / #Organization.DisableReason#
  Protected now: #Organization.ProtectedUnits# of #Organization.TotalUnits#
  Previously:    #Organization.PreviousProtection#
<ad:foreach collection=""#Organization.Findings#"" var=""Finding"" index=""j"">
  - #Finding.Severity#: #Finding.Message#
</ad:foreach>

</ad:foreach>

The SyteRa Team
1-800-555-0100';

UPDATE dbo.UserSettings SET PropertyValue = @TextBody WHERE UserID = 1 AND SettingsName = N'M365BackupProtectionAlertLetter' AND PropertyName = N'TextBody';
IF @@ROWCOUNT = 0 INSERT INTO dbo.UserSettings (UserID,SettingsName,PropertyName,PropertyValue) VALUES (1,N'M365BackupProtectionAlertLetter',N'TextBody',@TextBody);");
        }

        /// <summary>
        /// Reverts the migration
        /// </summary>
        public override void Down()
        {
            // Deletes by SettingsName alone, so the merged properties and both bodies go together,
            // along with any row under that name for a user other than 1. When no rows are left,
            // the statement simply affects none.
            this.Execute.Sql(@"
DELETE FROM dbo.UserSettings WHERE SettingsName = N'M365BackupProtectionAlertLetter'
");
        }
    }
}
