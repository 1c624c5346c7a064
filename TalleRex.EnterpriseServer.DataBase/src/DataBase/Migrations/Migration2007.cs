/*
 * Splits the single ExternalLogin settings group into separate portal and WebDAV groups for each
 * user. Each group keeps one redirect URL under the shared name MsRedirectUrl.
 */
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.SqlServer;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2007, "WebDav external login")]
    public class Migration2007 : Migration
    {
        public override void Up()
        {
            // Runs only while no ExternalLogin_Portal rows exist. For example, a user with
            // MsPortalRedirectUrl and MsWebbDavRedirectUrl ends with each group holding its own
            // URL as MsRedirectUrl, plus copies of the other properties.
            this.Execute.Sql(@"IF NOT EXISTS (SELECT * FROM UserSettings WHERE SettingsName='ExternalLogin_Portal')
BEGIN
	UPDATE UserSettings SET SettingsName='ExternalLogin_Portal' WHERE SettingsName='ExternalLogin'
	INSERT INTO UserSettings (PropertyName, PropertyValue, SettingsName, UserID) SELECT PropertyName, PropertyValue, 'ExternalLogin_Webdav', UserID FROM UserSettings WHERE SettingsName='ExternalLogin_Portal'
	DELETE FROM UserSettings WHERE SettingsName='ExternalLogin_Portal' AND PropertyName='MsWebbDavRedirectUrl';
	DELETE FROM UserSettings WHERE SettingsName='ExternalLogin_Webdav' AND PropertyName='MsPortalRedirectUrl';
	UPDATE UserSettings SET PropertyName='MsRedirectUrl' WHERE PropertyName='MsPortalRedirectUrl' AND SettingsName='ExternalLogin_Portal';
	UPDATE UserSettings SET PropertyName='MsRedirectUrl' WHERE PropertyName='MsWebbDavRedirectUrl' AND SettingsName='ExternalLogin_Webdav';
END
GO");
        }

        public override void Down()
        {
        }
    }
}
