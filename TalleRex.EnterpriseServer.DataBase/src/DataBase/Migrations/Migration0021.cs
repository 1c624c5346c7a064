/*
 * Seeds the WinAgentLogs email template for UserID 1 in UserSettings. The whole block is skipped
 * when any WinAgentLogs row already exists for that user, so rerunning it adds nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(21, "WinAgentLogs email teamplate")]
    public class Migration0021 : Migration
    {
        public override void Up()
        {

            // The six property rows are inserted first with HtmlBody and TextBody empty, then
            // filled from the two variables. Those variables store the #UserName# and #DeviceName#
            // tokens as literal text. The doubled quotes in the verbatim C# string reach SQL as
            // single double quotes in the HTML attributes. Both UPDATEs match only SettingsName
            // and PropertyName, so they also set HtmlBody and TextBody on WinAgentLogs rows of any
            // other UserID.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.UserSettings where UserID=1 AND SettingsName='WinAgentLogs')
BEGIN
  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'WinAgentLogs', 'CC', '');
  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'WinAgentLogs', 'From', 'support@HostingCompany.com');
  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'WinAgentLogs', 'Priority', 'Normal');
  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'WinAgentLogs', 'Subject', 'Autopilot Logs [#DeviceName#]');
  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'WinAgentLogs', 'HtmlBody', '');
  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'WinAgentLogs', 'TextBody', '');
  DECLARE @templateText nvarchar(max) = N'#UserName#, #DeviceName# logs in attachment.';

  DECLARE @templateHtml nvarchar(max) = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
	<head>
		<title>Failed Charges</title>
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
	    #UserName#, #DeviceName# logs in attachment.
	</body>';
	UPDATE UserSettings SET PropertyValue=@templateHtml WHERE SettingsName='WinAgentLogs' AND PropertyName='HtmlBody';
	UPDATE UserSettings SET PropertyValue=@templateText WHERE SettingsName='WinAgentLogs' AND PropertyName='TextBody';
END
GO
");

        }

        /// <summary>
        /// Empty, so rolling back past version 21 leaves the seeded rows in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
