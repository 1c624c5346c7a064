/*
 * Seeds two WebPolicy password policy settings, one for deploy publishing and one for remote
 * management, when they are missing. Migrating down throws NotSupportedException.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4075, "#11064: Password policies for 'Remote Management' and 'Deploy Publishing'")]
    public class Migration4075 : Migration
    {
        public override void Up()
        {
            // The INSERT has no column list, so it depends on UserSettings having exactly these
            // four columns in this order. Both rows get the same policy string.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM dbo.UserSettings WHERE SettingsName = 'WebPolicy' AND PropertyName = 'DeployPublishingPasswordPolicy')
BEGIN
    INSERT INTO UserSettings
    VALUES (1, 'WebPolicy', 'DeployPublishingPasswordPolicy', 'True;8;20;1;1;0')
END

IF NOT EXISTS (SELECT * FROM dbo.UserSettings WHERE SettingsName = 'WebPolicy' AND PropertyName = 'RemoteManagementPasswordPolicy')
BEGIN
    INSERT INTO UserSettings
    VALUES (1, 'WebPolicy', 'RemoteManagementPasswordPolicy', 'True;8;20;1;1;0')
END
        ");
        }
        public override void Down() => throw new NotSupportedException();
    }
}
