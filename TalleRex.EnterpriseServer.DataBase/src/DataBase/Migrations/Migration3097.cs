/*
 * Rewrites GetSystemSettings to return every property of one settings group. For the Twilio and
 * Recaptcha groups only, it decrypts four named properties through dbo.NewFieldDecrypt; all other
 * values come back as stored. OpenCYNEDEXKey and CloseCYNEDEXKey run only for those two groups,
 * around the single SELECT.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3097, "#3118: System Settings SQL Optimization")]
	public class Migration3097 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"ALTER PROCEDURE [dbo].[GetSystemSettings]
	@SettingsName nvarchar(50)
AS
BEGIN

	SET NOCOUNT ON;
	
	DECLARE @isEncrypted bit = CASE WHEN @SettingsName = 'TwilioSettings' OR @SettingsName = 'RecaptchaSettings' THEN 1 ELSE 0 END;

	IF (@isEncrypted = 1)
		EXEC OpenCYNEDEXKey;

    SELECT
		[PropertyName],
		[PropertyValue] = CASE WHEN @isEncrypted = 1 AND [PropertyName] in ('RechaptchaPrivateKey','RechaptchaPublicKey','TwilioAccountSid','TwilioAuthToken') 
							THEN dbo.NewFieldDecrypt(PropertyValue) ELSE PropertyValue END,
		PropertyValueInt
	FROM
		[dbo].[SystemSettings]
	WHERE
		[SettingsName] = @SettingsName;

	IF (@isEncrypted = 1)
		EXEC CloseCYNEDEXKey;
END
GO
");
		}

		public override void Down()
		{
		}
	}
}
