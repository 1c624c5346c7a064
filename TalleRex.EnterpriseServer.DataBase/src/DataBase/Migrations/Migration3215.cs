/*
 * Decrypts the stored MsClientId values of three external-login setting groups in place, opening
 * the key before the update and closing it afterwards.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3215, "External login client id decrypted")]
	public class Migration3215 : Migration
	{
		public override void Up()
		{
			// ISNULL keeps the existing value wherever decryption returns NULL.
			Execute.Sql(@"
exec dbo.OpenCYNEDEXKey
UPDATE UserSettings SET PropertyValue = ISNULL(dbo.CYNEDEXDecryptString(PropertyValue), PropertyValue)
WHERE PropertyName = 'MsClientId' AND SettingsName IN ('ExternalLogin_Portal', 'ExternalLogin_Webdav', 'ExternalLogin_CorePortal')
exec dbo.CloseCYNEDEXKey;
");
        }

		public override void Down()
        {
        }
    }
}
