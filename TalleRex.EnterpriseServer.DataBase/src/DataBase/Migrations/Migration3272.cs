/*
 * Recreates the UpdateExchangeAccount procedure. It overwrites one ExchangeAccounts row from its
 * parameters and can also repoint devices to a device profile. The script drops any existing
 * procedure and then creates it again. Inside the procedure, OpenCYNEDEXKey runs before the
 * transaction and CloseCYNEDEXKey runs after the commit. These two calls bracket the
 * dbo.NewFieldEncrypt and dbo.CYNEDEXHash calls that produce the stored text fields and their hash
 * columns.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Devices - constrait error on removing user
    /// </summary>
    [Migration(3272, "#7036: Devices - constrait error on removing user")]
    public class Migration3272 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateExchangeAccount')
DROP PROCEDURE [dbo].[UpdateExchangeAccount]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[UpdateExchangeAccount] 
(
	@AccountID int,
	@AccountName nvarchar(300),
	@DisplayName nvarchar(300),
	@PrimaryEmailAddress nvarchar(300),
	@AccountType int,
	@SamAccountName nvarchar(100),
	@MailEnabledPublicFolder bit,
	@MailboxManagerActions varchar(200),
	@MailboxPlanId int,
	@ArchivingMailboxPlanId int,
	@SubscriberNumber varchar(32),
	@EnableArchiving bit,
	@AccountStatus int,
	@ExcludedFromIUReport bit,
	@AlternateEmailAddress nvarchar(300),
    @TwoFactorProvider nvarchar(128),
	@ExcludeFromMailchimpSync bit,
    @ScreenConnectAllowed bit,
    @DeviceProfileOverride int,
	@AutoRenewPassword bit,
	@SavePasswordToVault bit,
	@ExcludeFromUsersWithoutManagerReport bit
)
AS
EXEC OpenCYNEDEXKey

BEGIN TRAN	
IF (@MailboxPlanId = -1) 
BEGIN
	SET @MailboxPlanId = NULL
END

IF @DeviceProfileOverride IS NOT NULL AND EXISTS(SELECT TOP 1 1 FROM WinAgentSettings WHERE Id = @DeviceProfileOverride)
BEGIN
	UPDATE d SET SettingId=@DeviceProfileOverride
	FROM Device d
	JOIN deviceitemview div ON div.ID = d.ID
	WHERE div.CurrentUserId=@AccountID
END

UPDATE ExchangeAccounts SET
	AccountName = dbo.NewFieldEncrypt(LOWER(@AccountName)),
	DisplayName = dbo.NewFieldEncrypt(@DisplayName),
	PrimaryEmailAddress = dbo.NewFieldEncrypt(LOWER(@PrimaryEmailAddress)),
	MailEnabledPublicFolder = @MailEnabledPublicFolder,
	MailboxManagerActions = @MailboxManagerActions,	
	AccountType =@AccountType,
	SamAccountName = dbo.NewFieldEncrypt(@SamAccountName),
	MailboxPlanId = @MailboxPlanId,
	SubscriberNumber = dbo.NewFieldEncrypt(@SubscriberNumber),
	ArchivingMailboxPlanID = @ArchivingMailboxPlanId,
	EnableArchiving = @EnableArchiving,
	AccountStatus = @AccountStatus,
	ExcludedFromIUReport = @ExcludedFromIUReport,
	AlternateEmailAddress = dbo.NewFieldEncrypt(@AlternateEmailAddress),
	AccountNameHash = dbo.CYNEDEXHash(LOWER(@AccountName)),
	PrimaryEmailAddressHash = dbo.CYNEDEXHash(LOWER(@PrimaryEmailAddress)),
    TwoFactorProvider=@TwoFactorProvider,
	ExcludeFromMailchimpSync = case when @ExcludeFromMailchimpSync IS NULL THEN ExcludeFromMailchimpSync ELSE @ExcludeFromMailchimpSync END,
    ScreenConnectAllowed=@ScreenConnectAllowed,
    DeviceProfileOverride=@DeviceProfileOverride,
	AutoRenewPassword = @AutoRenewPassword,
	SavePasswordToVault = @SavePasswordToVault,
	ExcludeFromUsersWithoutManagerReport = @ExcludeFromUsersWithoutManagerReport
WHERE
	AccountID = @AccountID

IF (@@ERROR <> 0 )
	BEGIN
		ROLLBACK TRANSACTION
		RETURN -1
	END
COMMIT TRAN

EXEC CloseCYNEDEXKey
RETURN");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
