/*
 * Recreates the SetDevice procedure that records a device heartbeat and the user on it, adds the
 * ExchangeAccountSettings name/value table keyed by account, and recreates
 * GetFullExchangeAccountByAccountName so it also returns a DeviceSettingId taken from that table.
 * SetDevice now accepts a @SettingId and stores it on the device row.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2235, "#655 Set Default Device Profiles per user")]
	public class Migration2235 : Migration
	{
		public override void Up()
		{
			// SetDevice upserts Device by @DeviceGuid, then upserts DeviceUsers by @UserGuid,
			// linking the user to the device Id read back after the write. A device marked Deleted
			// is refused with result -3703 unless @FirstHeartbeat is 1, which also clears Deleted;
			// otherwise the result is 0. On update a NULL @ItemID, @Info or @SettingId keeps the
			// stored value, while a NULL @DeviceType becomes 0, and @AccountID 0 is stored as
			// NULL. The settings table allows one value per property per account and its rows are
			// deleted with their account. The lookup matches the hash of the lowercased name
			// against either the UPN or the primary email hash; its inner join drops accounts with
			// no DeviceSettingId row, and an empty value yields NULL.
			base.Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'SetDevice')
DROP PROCEDURE SetDevice
GO
CREATE PROCEDURE [dbo].[SetDevice]
(
	@UserGuid UNIQUEIDENTIFIER,
	@DeviceGuid UNIQUEIDENTIFIER,
	@DeviceType int,
	@UserName NVARCHAR(MAX),
	@DeviceName NVARCHAR(500),
	@AccountID INT,
	@ItemID INT,
	@Info NVARCHAR(MAX),
	@FirstHeartbeat bit,
	@SettingId INT
)
AS


EXEC OpenCYNEDEXKey

IF EXISTS (SELECT * FROM Device with (NOLOCK) WHERE Guid = @DeviceGuid)
BEGIN
	IF @FirstHeartbeat=0 AND EXISTS(SELECT * FROM Device with (NOLOCK) WHERE Guid = @DeviceGuid AND Deleted=1)
	BEGIN
		SELECT -3703;
		RETURN;
	END
	UPDATE Device
	SET [Name] = @DeviceName,	
		[LastHeartbeat] = GETDATE(),
		ItemID = isnull(@ItemID, ItemID),
		[Info] = CASE WHEN @Info IS NULL THEN Info ELSE dbo.NewBigFieldEncrypt(@Info) END,
		DeviceType=ISNULL(@DeviceType, 0),
		Deleted = CASE WHEN @FirstHeartbeat=1 THEN 0 ELSE Deleted END,
		SettingId = ISNULL(@SettingId, SettingId)
	WHERE [Guid] = @DeviceGuid
END
ELSE
	INSERT INTO Device
	(
		[Guid],
		Name,
		LastHeartbeat,
		ItemID,
		Info,
		DeviceType,
		SettingId
	)
	VALUES
	(
		@DeviceGuid,
		@DeviceName,
		GETDATE(),
		@ItemID,
		dbo.NewBigFieldEncrypt(@Info),
		ISNULL(@DeviceType, 0),
		@SettingId
	)
	
DECLARE @DeviceId INT 
SELECT @DeviceId=Id FROM Device WHERE Guid = @DeviceGuid

IF (@AccountID = 0)
	SET @AccountID=NULL;

IF EXISTS (SELECT * FROM DeviceUsers with (NOLOCK) WHERE Guid = @UserGuid)
	UPDATE DeviceUsers
	SET [Name] = @UserName,
		[AccountID] = @AccountID,		
		[LastHeartbeat] = GETDATE(),
		[DeviceId] = @DeviceId
	WHERE [Guid] = @UserGuid
ELSE
	INSERT INTO DeviceUsers
	(
		[Guid],
		Name,
		AccountID,
		LastHeartbeat,
		DeviceId
	)
	VALUES
	(
		@UserGuid,
		@UserName,
		@AccountID,
		GETDATE(),
		@DeviceId
	)


EXEC CloseCYNEDEXKey
SELECT 0;
GO

CREATE TABLE [dbo].[ExchangeAccountSettings](
	[AccountId] [int] NOT NULL,
	[PropertyName] [nvarchar](50) NOT NULL,
	[PropertyValue] [nvarchar](512) NULL,
	PRIMARY KEY(AccountId, PropertyName),
	FOREIGN KEY([AccountId]) REFERENCES [dbo].[ExchangeAccounts] ([AccountId]) ON DELETE CASCADE
)
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type_desc = N'SQL_STORED_PROCEDURE' AND name = N'GetFullExchangeAccountByAccountName')
DROP PROCEDURE GetFullExchangeAccountByAccountName
GO
CREATE PROCEDURE [dbo].[GetFullExchangeAccountByAccountName] 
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
CASE WHEN ISNULL(easDeviceSettingId.PropertyValue,'')='' THEN NULL ELSE CAST(easDeviceSettingId.PropertyValue as int) END AS DeviceSettingId
FROM
ExchangeAccountsDecrypted
JOIN (SELECT AccountId, PropertyName, ISNULL(dbo.CYNEDEXDecryptBigString(PropertyValue), PropertyValue) as PropertyValue FROM ExchangeAccountSettings) as easDeviceSettingId ON easDeviceSettingId.AccountId = ExchangeAccountsDecrypted.AccountID AND easDeviceSettingId.PropertyName='DeviceSettingId'
WHERE
UserPrincipalNameHash = @upnHash OR PrimaryEmailAddressHash = @upnHash

EXEC CloseCYNEDEXKey
RETURN
GO
            ");
		}

		public override void Down()
		{
			throw new System.NotImplementedException();
		}
	}
}
