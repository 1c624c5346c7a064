/*
 * Rewrites the stored HTML and plain-text bodies of the DevicesReportLetter settings so they carry
 * an #AdditionalText# placeholder between the heading and the summary info. Only rows that lack
 * that placeholder are changed, so running the script again leaves the templates alone.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(30, "Devices Report Update templates")]
public class Migration0030 : Migration
{
    public override void Up()
    {
        // The IF and the UPDATE repeat the same NOT LIKE test, so a row that already has the
        // placeholder is never touched, while any other matching row has its whole body replaced,
        // including text that was edited before. The CSS colours are written with two hash signs,
        // unlike the single-hash placeholders #logoUrl#, #AdditionalText# and #DevicesInfo#; keep
        // that difference when editing the markup. Quotes inside the HTML are doubled because the
        // script sits in a verbatim C# string, and the text body keeps all its sections on one
        // line separated only by spaces.
        Execute.Sql(@"IF EXISTS(SELECT * FROM [dbo].UserSettings WHERE SettingsName like 'DevicesReportLetter' AND PropertyName like 'HtmlBody' AND PropertyValue NOT LIKE '%#AdditionalText#%')
BEGIN
	UPDATE [dbo].UserSettings
	SET PropertyValue = '<html xmlns=""http://www.w3.org/1999/xhtml"">
   <head>
      <title>Devices Report</title>
      <style type=""text/css"">    .Summary { background-color: ##ffffff; padding: 5px; }    .Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }          .Summary A { color: ##0153A4; }          .Summary { font-family: Tahoma; font-size: 9pt; }          .Summary H1 { font-size: 1.7em; color: ##1F4978; border-bottom: dotted 3px ##efefef; }          .Summary H2 { font-size: 1.3em; color: ##1F4978; }           .Summary TABLE { border: solid 1px ##e5e5e5; }          .Summary TH,          .Summary TD.Label { padding: 5px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; }          .Summary TD { padding: 8px; font-size: 9pt; }          .Summary UL LI { font-size: 1.1em; font-weight: bold; }          .Summary UL UL LI { font-size: 0.9em; font-weight: normal; }      </style>
   </head>
   <body>
      <div class=""Summary"">
         <div class=""Header"">  <img src=""#logoUrl#"">  </div>
         <h1><strong>Devices Report Report attached to message</strong></h1>
		 #AdditionalText#
         <h2><strong>Summary info:</strong></h2>
         <p>  #DevicesInfo#  </p>
         <p>  If you have any questions regarding your hosting account, feel free to contact our support department at any time.  </p>
         <p>  Best regards  </p>
      </div>
   </body>
</html>'
	WHERE SettingsName like 'DevicesReportLetter' 
	AND PropertyName like 'HtmlBody'
    AND PropertyValue NOT LIKE '%#AdditionalText#%'
END
GO

IF EXISTS(SELECT * FROM [dbo].UserSettings WHERE SettingsName like 'DevicesReportLetter' AND PropertyName like 'TextBody' AND PropertyValue NOT LIKE '%#AdditionalText#%')
BEGIN
	UPDATE [dbo].UserSettings
	SET PropertyValue = '=========================================     Devices Report  =========================================  Devices Report Report attached to message  #AdditionalText#  Summary info:  #DevicesInfo#    If you have any questions regarding your hosting account, feel free to contact our support department at any time.    Best regards    '
	WHERE SettingsName like 'DevicesReportLetter' 
	AND PropertyName like 'TextBody'
    AND PropertyValue NOT LIKE '%#AdditionalText#%'
END
GO");
    }

    public override void Down()
    {
    }
}
