/*
 * Deletes user 1's stored HTML and text bodies for one letter setting when they contain
 * InfoMessages. Bodies without that text, and every other property, stay in place; rollback
 * restores nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>Reset the stored AzureAlertRulesSyncTaskLetter body so the new columnar default applies.</summary>
    [Migration(4930, "#15206 Reset the Azure Alert Rules Sync letter body to the columnar default")]
    public class Migration4930 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
DECLARE @settings NVARCHAR(64) = N'AzureAlertRulesSyncTaskLetter';

DELETE FROM dbo.UserSettings
WHERE UserID = 1
  AND SettingsName = @settings
  AND PropertyName IN (N'HtmlBody', N'TextBody')
  AND PropertyValue LIKE N'%InfoMessages%';
GO
");
        }

        public override void Down()
        {
        }
    }
}
