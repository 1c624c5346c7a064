/*
 * Alters GetFullExchangeAccountByAccountName so accounts without a DeviceSettingId setting are
 * still returned, and removes settings rows whose value is null or empty.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2236, "#655 hotfix")]
	public class Migration2236 : Migration
	{
		public override void Up()
		{
			// The LEFT JOIN yields a NULL DeviceSettingId for such accounts, and the value is
			// decrypted before the int cast, falling back to the stored text when decryption gives
			// NULL, so a stored '7' that decrypts to NULL casts to 7. After the cleanup, a blank
			// value reads the same as no row.
			base.Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetFullExchangeAccountByAccountName] 
(
	@UserPrincipalName nvarchar(300)
)
AS
EXEC OpenCYNEDEXKey

DECLARE @upnHash varbinary(64)
SET @upnHash = dbo.CYNEDEXHash(LOWER(@UserPrincipalName))

SELECT
ExchangeAccountsDecrypted.AccountID,
ItemID,
AccountType,
AccountName,
DisplayName,
PrimaryEmailAddress,
MailEnabledPublicFolder,
MailboxManagerActions,
SamAccountName,
MailboxPlanId,
SubscriberNumber,
UserPrincipalName,
ArchivingMailboxPlanID,
EnableArchiving,
LevelID,
IsVIP,
IsO365Account,
IsO365PasswordSynced,
O365WrongAccount,
AccountStatus,
TwoFactorProvider,
ScreenConnectAllowed,
CASE WHEN easDeviceSettingId.PropertyValue IS NULL OR easDeviceSettingId.PropertyValue ='' THEN NULL ELSE CAST(ISNULL(dbo.CYNEDEXDecryptBigString(easDeviceSettingId.PropertyValue), easDeviceSettingId.PropertyValue) as int) END AS DeviceSettingId
FROM
ExchangeAccountsDecrypted
LEFT JOIN ExchangeAccountSettings as easDeviceSettingId ON easDeviceSettingId.AccountId = ExchangeAccountsDecrypted.AccountID AND easDeviceSettingId.PropertyName='DeviceSettingId'
WHERE
UserPrincipalNameHash = @upnHash OR PrimaryEmailAddressHash = @upnHash

EXEC CloseCYNEDEXKey
RETURN
GO
DELETE FROM ExchangeAccountSettings WHERE PropertyValue IS NULL OR PropertyValue ='';
GO
");
		}

		public override void Down()
		{
			throw new System.NotImplementedException();
		}
	}
}
