/*
 * Seeds the CheckWebSiteAvailabilityLetter template as UserSettings rows for UserID 1. The
 * properties are CC and From addresses, EnableLetter True, ResellerReport False, Priority Normal,
 * AipLabelId, a subject, an HTML body and a plain text body. Each property is inserted by its own
 * guarded batch, so a rerun adds only missing properties and never overwrites values already
 * stored. Both bodies place #Message# as their only content. Down is empty.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4678, "#13865 Add Check WebSite Availability Letter Template")]
    public class Migration4678 : Migration
    {
        /// <summary>
        /// All inserts run as one Execute.Sql script that GO splits into batches. Each existence
        /// check matches on UserID, SettingsName and PropertyName, so a check and its insert must
        /// name the same property, or a rerun would add a duplicate row.
        /// </summary>
        public override void Up()
        {
            // A property that was edited after seeding keeps its value on a rerun, because its
            // batch skips the insert. The HTML body variable is declared, set and inserted in one
            // batch with no GO between them. A variable lives only until its batch ends, so a GO
            // placed there would leave the INSERT pointing at an undeclared name. In the C#
            // verbatim string each doubled quote becomes one quote in the SQL. The CSS colour
            // values are written with ##, and #Message# is the only single-# token in either body.
            Execute.Sql(@"
                IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'CheckWebSiteAvailabilityLetter' AND [PropertyName] = N'CC')
                BEGIN
	                INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'CheckWebSiteAvailabilityLetter', N'CC', 'support@HostingCompany.com');
                END
                GO

                IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'CheckWebSiteAvailabilityLetter' AND [PropertyName] = N'From')
                BEGIN
	                INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'CheckWebSiteAvailabilityLetter', N'From', 'support@HostingCompany.com');
                END
                GO

                IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'CheckWebSiteAvailabilityLetter' AND [PropertyName] = N'EnableLetter')
                BEGIN
	                INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'CheckWebSiteAvailabilityLetter', N'EnableLetter', 'True');
                END
                GO

                IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'CheckWebSiteAvailabilityLetter' AND [PropertyName] = N'ResellerReport')
                BEGIN
	                INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'CheckWebSiteAvailabilityLetter', N'ResellerReport', 'False');
                END
                GO

                IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'CheckWebSiteAvailabilityLetter' AND [PropertyName] = N'Priority')
                BEGIN
	                INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'CheckWebSiteAvailabilityLetter', N'Priority', 'Normal');
                END
                GO

                IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'CheckWebSiteAvailabilityLetter' AND [PropertyName] = N'AipLabelId')
                BEGIN
	                INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'CheckWebSiteAvailabilityLetter', N'AipLabelId', '');
                END
                GO

                IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'CheckWebSiteAvailabilityLetter' AND [PropertyName] = N'Subject')
                BEGIN
	                INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'CheckWebSiteAvailabilityLetter', N'Subject', N'Web Site is unavailable');
                END
                GO

                DECLARE @CheckWebSiteAvailabilityLetterHtmlBody nvarchar(MAX)

                Set @CheckWebSiteAvailabilityLetterHtmlBody = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
                <head>
                    <title>Web Site is unavailable</title>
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
		                <div>#Message#</div>
                    </div>
                </body>
                </html>';

                IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'CheckWebSiteAvailabilityLetter' AND [PropertyName]= N'HtmlBody' )
                BEGIN
	                INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'CheckWebSiteAvailabilityLetter', N'HtmlBody', @CheckWebSiteAvailabilityLetterHtmlBody)
                END
                GO

                IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'CheckWebSiteAvailabilityLetter' AND [PropertyName]= N'TextBody' )
                BEGIN
	                INSERT [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue]) VALUES(1, N'CheckWebSiteAvailabilityLetter', N'TextBody', N'#Message#')
                END
                GO
            ");
        }

        /// <summary>
        /// Down is empty, so rolling back leaves in UserSettings any template rows this migration
        /// inserted.
        /// </summary>
        public override void Down()
        {
        }
    }
}
