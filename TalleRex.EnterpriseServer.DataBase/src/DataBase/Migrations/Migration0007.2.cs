/*
 * Converts stored WinAgentSettingsValues to the big-string encryption, then recreates
 * GetAzureIotConnectionString. The new procedure uses the same lookup order as before but decodes
 * values with CYNEDEXDecryptBigString.
 */
using System;
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;
using FluentMigrator.SqlAnywhere;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(7, "WinAgentSettings: Device Settings big value #4201")]
    public class Migration0007 : Migration
    {
        public override void Up()
        {
            // The UPDATE touches only rows whose value decrypts to something non-NULL and
            // different from the stored text. Rows that do not decrypt, or that decrypt to
            // themselves, keep their stored form. In the procedure, every read uses
            // ISNULL(CYNEDEXDecryptBigString(Value), Value), so a value that yields NULL on
            // decryption is returned as stored. Dropping before CREATE lets this definition
            // replace the earlier one of the same name.
            Execute.Sql(@"
EXEC dbo.OpenCYNEDEXKey;
UPDATE WinAgentSettingsValues SET Value=dbo.CYNEDEXEncryptBigString(dbo.CYNEDEXDecryptString(Value)) WHERE Value IS NOT NULL AND dbo.CYNEDEXDecryptString(Value) IS NOT NULL AND dbo.CYNEDEXDecryptString(Value) <> Value
EXEC dbo.CloseCYNEDEXKey;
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
		@result= ISNULL(dbo.CYNEDEXDecryptBigString(Value), Value),
		@allowUserControl=AllowUserControl
	FROM WinAgentSettingsValues v
	JOIN WinAgentSettingsKeys k ON k.Id=v.KeyId
	WHERE k.Name='AzureIoTHub' AND v.SettingId=@parentId
	IF @result IS NULL OR @allowUserControl IS NULL
	BEGIN
		SELECT 
			@result= CASE WHEN @result IS NULL THEN ISNULL(dbo.CYNEDEXDecryptBigString(Value), Value) ELSE @result END,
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
			@orgResult=ISNULL(dbo.CYNEDEXDecryptBigString(Value), Value)
		FROM WinAgentSettingsValues v
		JOIN WinAgentSettingsKeys k ON k.Id=v.KeyId
		WHERE k.Name='AzureIoTHub' AND v.SettingId=@settingId
		IF (@orgResult IS NULL)
		BEGIN
			SELECT 
				@orgResult= ISNULL(dbo.CYNEDEXDecryptBigString(Value), Value)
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

        /// <summary>
        /// Down throws NotSupportedException, so a rollback past version 7 fails. The re-encrypted
        /// values and the new procedure stay in place.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }  
    }
}
