/*
 * Runs one script in two parts. The first seeds WinAgentSettings type 99 "Default" rows and their
 * values, copied from type 1 settings. The second recreates GetAzureIotConnectionString, which
 * resolves a device's AzureIoTHub setting value. Both parts open the CYNEDEX key before calling
 * the encrypt and decrypt functions and close it afterwards. The seeding runs only while no type
 * 99 row exists, so running it again leaves the data as it is.
 */
using System;
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;
using FluentMigrator.SqlAnywhere;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(6, "WinAgentSettings: Default template of profile #301")]
    public class Migration0006 : Migration
    {
        /// <summary>
        /// Seeding first inserts one item-less type 99 row. Its SCOPE_IDENTITY id becomes the
        /// ParentId of a type 99 row for each type 1 row that has an ItemId. Each type 1 value is
        /// copied to the type 99 row with the same ItemId, with NULL matched as 0, and is decrypted
        /// where possible, then encrypted again. After that, any value on a non-99 setting is
        /// deleted when a type 99 setting with the same ItemId holds the same key with an equal
        /// decrypted value (NULL read as '') and equal AllowUserControl.
        /// </summary>
        public override void Up()
        {
            // The procedure takes Device.SettingId, or else the row matching the device's ItemId
            // and DeviceType. Its parent is that row's ParentID, or else the item-less row of that
            // type. The parent's value and AllowUserControl are read, and any NULL is filled from
            // the item-less type 99 row. When AllowUserControl is 0 or NULL, that value is
            // returned. Otherwise the device's own setting value wins, then the item's type 99
            // value, then the parent's value. For example, parent A with AllowUserControl 1 and
            // device value B returns B.
            Execute.Sql(@"--Default template of profile #301
IF NOT EXISTS(SELECT * FROM WinAgentSettings WHERE Type =99)
BEGIN
	exec dbo.OpenCYNEDEXKey;
	DECLARE @id int;
	INSERT INTO WinAgentSettings(Name, Type) VALUES('Default', 99);
	SELECT @id=SCOPE_IDENTITY();
	INSERT INTO WinAgentSettings(Name, Type, ItemId, ParentId) SELECT 'Default', 99, ItemId, @id FROM WinAgentSettings WHERE Type=1 AND ItemId IS NOT NULL;


	INSERT INTO WinAgentSettingsValues(SettingId,KeyId,Value,AllowUserControl) 
	SELECT (SELECT TOP 1 Id FROM WinAgentSettings s1 WHERE s1.Type=99 AND ISNULL(s1.ItemId, 0)=ISNULL(s.ItemId, 0)),v.KeyId, ISNULL(dbo.CYNEDEXEncryptString(ISNULL(dbo.CYNEDEXDecryptString(v.Value), v.Value)), ISNULL(dbo.CYNEDEXDecryptString(v.Value), v.Value)),v.AllowUserControl
	FROM WinAgentSettingsValues v
	JOIN WinAgentSettings s ON v.SettingId=s.Id
	WHERE s.Type=1

	DELETE v
	FROM WinAgentSettingsValues v
	JOIN WinAgentSettingsValues v1 ON v1.SettingId <> v.SettingId AND ISNULL(ISNULL(dbo.CYNEDEXDecryptString(v1.Value), v1.Value),'')=ISNULL(ISNULL(dbo.CYNEDEXDecryptString(v.Value), v.Value),'') AND (v1.AllowUserControl=v.AllowUserControl OR v1.AllowUserControl IS NULL AND v.AllowUserControl IS NULL) AND v1.KeyId=v.KeyId
	JOIN WinAgentSettings s ON s.Id=v.SettingId AND s.Type <> 99
	JOIN WinAgentSettings s1 ON s1.Id=v1.SettingId AND s1.Type=99 AND ISNULL(s.ItemId,0) = ISNULL(s1.ItemId, 0)
	exec dbo.CloseCYNEDEXKey;
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAzureIotConnectionString')
DROP PROCEDURE GetAzureIotConnectionString
GO
CREATE PROCEDURE [dbo].[GetAzureIotConnectionString]	
(
	@deviceId int
)
AS
BEGIN
	EXEC dbo.OpenCYNEDEXKey;

	DECLARE @settingId int, @deviceType int, @itemID int, @parentId int, @allowUserControl bit, @result nvarchar(max);

	SELECT @settingId= SettingId, @deviceType= DeviceType, @itemID=ItemId FROM Device with(NOLOCK) WHERE Id=@deviceId;
	IF @settingId IS NULL
		SELECT @settingId=Id FROM WinAgentSettings WHERE ItemId=@itemID AND Type=@deviceType;
	SELECT @parentId=ParentID FROM WinAgentSettings WHERE Id=@settingId;
	IF @parentId IS NULL
		SELECT @parentId=Id FROM WinAgentSettings WHERE ItemId IS NULL AND Type=@deviceType;

	SELECT 
		@result= ISNULL(dbo.CYNEDEXDecryptString(Value), Value),
		@allowUserControl=AllowUserControl
	FROM WinAgentSettingsValues v
	JOIN WinAgentSettingsKeys k ON k.Id=v.KeyId
	WHERE k.Name='AzureIoTHub' AND v.SettingId=@parentId
	IF @result IS NULL OR @allowUserControl IS NULL
	BEGIN
		SELECT 
			@result= CASE WHEN @result IS NULL THEN ISNULL(dbo.CYNEDEXDecryptString(Value), Value) ELSE @result END,
			@allowUserControl=CASE WHEN @allowUserControl IS NULL THEN AllowUserControl ELSE @allowUserControl END
		FROM WinAgentSettingsValues v
		JOIN WinAgentSettingsKeys k ON k.Id=v.KeyId
		JOIN WinAgentSettings s ON s.Id=v.SettingId
		WHERE k.Name='AzureIoTHub' AND s.Type=99 AND s.ItemId IS NULL
	END
	IF(ISNULL(@allowUserControl, 0) = 0)
		SELECT @result;
	ELSE BEGIN
		DECLARE @orgResult nvarchar(max);
		SELECT 
			@orgResult=ISNULL(dbo.CYNEDEXDecryptString(Value), Value)
		FROM WinAgentSettingsValues v
		JOIN WinAgentSettingsKeys k ON k.Id=v.KeyId
		WHERE k.Name='AzureIoTHub' AND v.SettingId=@settingId
		IF (@orgResult IS NULL)
		BEGIN
			SELECT 
				@orgResult= ISNULL(dbo.CYNEDEXDecryptString(Value), Value)
			FROM WinAgentSettingsValues v
			JOIN WinAgentSettingsKeys k ON k.Id=v.KeyId
			JOIN WinAgentSettings s ON s.Id=v.SettingId
			WHERE k.Name='AzureIoTHub' AND s.Type=99 AND s.ItemId =@itemId
		END
		SELECT ISNULL(@orgResult, @result);
	END

	EXEC dbo.CloseCYNEDEXKey;
END
GO");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
