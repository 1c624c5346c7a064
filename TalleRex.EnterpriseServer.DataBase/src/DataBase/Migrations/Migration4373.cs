/*
 * Data migration that renames the label before the #CheckIn.LastTime# placeholder from 'Last
 * Check-in' to 'Last Time' in the HTML and plain-text bodies of the checked-in and checked-out
 * email templates, for UserID 1 only.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

// ReSharper disable once IdentifierTypo
[Migration(4373, "[#12345] Update Last Check-in label to Last Date in email templates.")]
public class Migration4373 : Migration
{
    public override void Up()
    {
        // Each UPDATE matches one template and one body type, and its CHARINDEX guard skips rows
        // without the old label, so a second run changes nothing. HTML bodies match only the full
        // div, so '<div>Last Check-in: #CheckIn.LastTime#</div>' becomes '<div>Last Time:
        // #CheckIn.LastTime#</div>', while text bodies match the bare label. The value is cast to
        // NVARCHAR(MAX) for REPLACE and CHARINDEX, and REPLACE changes every occurrence within a
        // row.
        Execute.Sql(@"
-- Update UserCheckedIn HtmlBody
UPDATE [dbo].[UserSettings]
SET [PropertyValue] = REPLACE(CAST([PropertyValue] AS NVARCHAR(MAX)), N'<div>Last Check-in: #CheckIn.LastTime#</div>', N'<div>Last Time: #CheckIn.LastTime#</div>')
WHERE [UserID] = 1
    AND [SettingsName] = N'UserCheckedIn'
    AND [PropertyName] = N'HtmlBody'
    AND CHARINDEX(N'<div>Last Check-in: #CheckIn.LastTime#</div>', CAST([PropertyValue] AS NVARCHAR(MAX))) > 0;

-- Update UserCheckedIn TextBody
UPDATE [dbo].[UserSettings]
SET [PropertyValue] = REPLACE(CAST([PropertyValue] AS NVARCHAR(MAX)), N'Last Check-in: #CheckIn.LastTime#', N'Last Time: #CheckIn.LastTime#')
WHERE [UserID] = 1
    AND [SettingsName] = N'UserCheckedIn'
    AND [PropertyName] = N'TextBody'
    AND CHARINDEX(N'Last Check-in: #CheckIn.LastTime#', CAST([PropertyValue] AS NVARCHAR(MAX))) > 0;

-- Update UserCheckedOut HtmlBody
UPDATE [dbo].[UserSettings]
SET [PropertyValue] = REPLACE(CAST([PropertyValue] AS NVARCHAR(MAX)), N'<div>Last Check-in: #CheckIn.LastTime#</div>', N'<div>Last Time: #CheckIn.LastTime#</div>')
WHERE [UserID] = 1
    AND [SettingsName] = N'UserCheckedOut'
    AND [PropertyName] = N'HtmlBody'
    AND CHARINDEX(N'<div>Last Check-in: #CheckIn.LastTime#</div>', CAST([PropertyValue] AS NVARCHAR(MAX))) > 0;

-- Update UserCheckedOut TextBody
UPDATE [dbo].[UserSettings]
SET [PropertyValue] = REPLACE(CAST([PropertyValue] AS NVARCHAR(MAX)), N'Last Check-in: #CheckIn.LastTime#', N'Last Time: #CheckIn.LastTime#')
WHERE [UserID] = 1
    AND [SettingsName] = N'UserCheckedOut'
    AND [PropertyName] = N'TextBody'
    AND CHARINDEX(N'Last Check-in: #CheckIn.LastTime#', CAST([PropertyValue] AS NVARCHAR(MAX))) > 0;
");
    }

    public override void Down()
    {
    }
}
